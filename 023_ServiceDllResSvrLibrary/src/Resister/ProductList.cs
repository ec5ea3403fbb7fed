/*
 * Reply records for the bind and the consume/check endpoints, filled by name from the server's
 * JSON. ProductInfo comes from OnLineBindingOrder, which gathers it from every array in the bind
 * reply. ConsumeInfo comes from ConsumeHttpData for both consume and check calls. The two share
 * most fields; each differs only in its usage markers.
 */
using System.Collections.Generic;

namespace Service.DllResSvrLibrary.Resister
{
    /// <summary>
    /// One bound registration; alreadyBindCount and hasBindCode carry the bind state that the reply
    /// reports.
    /// </summary>
    public class ProductInfo
    {
        public int id { get; set; }
        public int register_id { get; set; }
        public int feature_id { get; set; }
        public int max_bind { get; set; }
        public int max_used { get; set; }
        public string expiration_at { get; set; }
        public string status { get; set; }
        public string plan_type { get; set; }
        public string created_at { get; set; }
        public string updated_at { get; set; }
        public System.Collections.Generic.List<string> feature { get; set; }
        public int alreadyBindCount { get; set; }
        public string hasBindCode { get; set; }
        public System.Collections.Generic.List<string> used_device { get; set; }
        public string error { get; set; }
    }

    /// <summary>
    /// One consumed or checked registration; it has hasUsed in place of ProductInfo's bind count
    /// and bind code.
    /// </summary>
    public class ConsumeInfo
    {
        public int id { get; set; }
        public int register_id { get; set; }
        public int feature_id { get; set; }
        public int max_bind { get; set; }
        public int max_used { get; set; }
        public string expiration_at { get; set; }
        public string status { get; set; }
        public string plan_type { get; set; }
        public string created_at { get; set; }
        public string updated_at { get; set; }
        public System.Collections.Generic.List<string> feature { get; set; }
        /// <summary>
        /// Usage marker kept as the server's raw string, not parsed into a bool.
        /// </summary>
        public string hasUsed { get; set; }
        public System.Collections.Generic.List<string> used_device { get; set; }
        public string error { get; set; }
    }
}
