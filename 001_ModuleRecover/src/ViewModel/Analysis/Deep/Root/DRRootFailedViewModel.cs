namespace Module.Recover.ViewModel.Analysis.Deep.Root
{
    /// <summary>
    /// The page shown when rooting the phone failed.
    /// </summary>
    public class DRRootFailedViewModel : DRRootProcessViewModelBase
    {
    }
}
