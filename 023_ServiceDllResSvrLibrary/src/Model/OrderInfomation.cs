using System.Collections.Generic;

namespace Service.DllResSvrLibrary.Model
{
    /// <summary>
    /// One stored order line as read back from the local record, with Email, OrderID and
    /// RegisterInfo still encrypted.
    /// </summary>
    public class OrderInfomation
    {
        public int ProductID { get; set; }
        public string RegisterInfo { get; set; }
        public string OrderID { get; set; }
        public string Email { get; set; }
        public List<string> Features { get; set; }
        public string OverTime { get; set; }
        public int Max_Bind_Limited { get; set; }
        public int Max_used_Limited { get; set; }
        public string plan_type { get; set; }
        public string error { get; set; }
        public bool hadBindCode { get; set; }
        public int alreadyBindCount { get; set; }
        public List<string> userDevice { get; set; }
        public string created_at { get; set; }
        public string updated_at { get; set; }
        public string LimitFeature { get; set; }
    }
}
