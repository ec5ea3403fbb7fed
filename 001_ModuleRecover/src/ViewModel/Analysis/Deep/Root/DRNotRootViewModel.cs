namespace Module.Recover.ViewModel.Analysis.Deep.Root
{
    /// <summary>
    /// The phone is not rooted: the page that tells how deep recovery needs root.
    /// </summary>
    public class DRNotRootViewModel : DRRootProcessViewModelBase
    {
    }
}
