namespace Service.DllResSvrLibrary.Model
{
    /// <summary>
    /// A feature code with the order that grants it and that order's limit text (empty when not
    /// limited).
    /// </summary>
    public class CurrentExpiredFeature
    {
        public string FeatureName { get; set; }
        public string LimitStr { get; set; }
        public string OrderID { get; set; }
        public int ProductID { get; set; }
        public string ExpiredTime { get; set; }
        public bool isExitsOtherOrder { get; set; }
    }
}
