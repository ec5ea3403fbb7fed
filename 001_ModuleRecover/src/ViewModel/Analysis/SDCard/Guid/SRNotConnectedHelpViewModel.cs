using Module.Base.ViewModel.CommonControl.Guide;
using Prism.Commands;
using Project.Enums.Control;

namespace Module.Recover.ViewModel.Analysis.SDCard.Guid
{
    /// <summary>
    /// Tells how to insert the card; Next goes on to the page the guide parameter names (the card
    /// list), whose own Next then leads to the card's data page.
    /// </summary>
    public class SRNotConnectedHelpViewModel : GuideViewModelBase
    {
        public DelegateCommand CommandNext { get; }

        public SRNotConnectedHelpViewModel()
        {
            CommandNext = new DelegateCommand(OnCommandNext);
        }

        private void OnCommandNext()
        {
            string nextRegionName = GuideParameter.NextRegionName;
            NavigationName nextViewName = GuideParameter.NextViewName;

            GuideParameter.NextRegionName = RegionNames.Recover_SwitchFunction;
            GuideParameter.NextViewName = NavigationName.cSDCardSelectData;
            RequestNavigate(nextRegionName, nextViewName);
        }

        public override void OnGoBackEvent()
        {
            RequestNavigate(GuideParameter.PreRegionName, GuideParameter.PreViewName);
            base.OnGoBackEvent();
        }
    }
}
