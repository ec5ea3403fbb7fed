/*
 * Four levels with explicit values 0 to 3; None is the default.
 */
namespace Module.Base.Activity.Utilities
{
    public enum FeatureEnun
    {
        None=0,
        fullToolkit=1,
        Toolkit=2,
        feature=3
    }
}
