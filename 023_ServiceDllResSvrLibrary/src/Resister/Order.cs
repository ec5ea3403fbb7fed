/*
 * Data shapes for the activation reply. The server's JSON is deserialized into Order, and only its
 * detail list of OrderInfo records reaches callers. Property names are snake_case to match the
 * reply's keys by name.
 */
using System;
using System.Collections.Generic;

namespace Service.DllResSvrLibrary.Resister
{
    /// <summary>
    /// Wrapper for the whole activation body; OnlineGetOrderInfo keeps detail and drops token.
    /// </summary>
    public class Order
    {
        public System.Collections.Generic.List<OrderInfo> detail { get; set; }
        public string token { get; set; }
    }
    /// <summary>
    /// One purchased feature registration; id and register_id are the values callers pass back as
    /// RegisterIDs when binding or consuming.
    /// </summary>
    [Serializable]
    public class OrderInfo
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
        /// <summary>
        /// Feature identifiers covered by this registration, kept as raw strings from the reply.
        /// </summary>
        public List<string> feature { get; set; }
        public int alreadyBindCount { get; set; }
        public string hasBindCode { get; set; }
        /// <summary>
        /// Devices already recorded against this registration, as sent by the server.
        /// </summary>
        public List<string> used_device { get; set; }
        public string error { get; set; }
        public string limitFeature { get; set; }
    }


}
