namespace Module.Recover.ViewModel.Analysis.Deep.Root
{
    /// <summary>
    /// The page shown while the phone is being rooted.
    /// </summary>
    public class DRRootingViewModel : DRRootProcessViewModelBase
    {
    }
}
