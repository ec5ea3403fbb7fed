namespace Project.DB.Config.Model
{
    /// <summary>
    /// Which product (order line) a feature code is used from; Limit is empty while it may be used.
    /// </summary>
    public class ProductConifginfo
    {
        public string CurrentFeatrue { get; set; }
        public int productID { get; set; }
        public string OrderID { get; set; }
        public string ExpriedTime { get; set; }
        public string Limit { get; set; }
        public bool iSexistOther { get; set; }
    }
}
