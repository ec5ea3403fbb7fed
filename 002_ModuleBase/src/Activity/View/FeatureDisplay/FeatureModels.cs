/*
 * Plain holder of a header text and two flags, with no change notification.
 */
namespace Module.Base.Activity.View.FeatureDisplay
{
    public class FeatureModels
    {
        public string Header { get; set; }
        public bool isfress { get; set; }
        public bool isact { get; set; }
    }
}
