namespace Project.DB.Config.Model
{
    /// <summary>
    /// One activated order line as the server sent it, with the email, order and registration
    /// stored encrypted. id is the server's product id.
    /// </summary>
    public class MainConfigInfo
    {
        public int id { get; set; }
        public string register_info { get; set; }
        public string Order_Id { get; set; }
        public string Email { get; set; }
        public int feature_id { get; set; }
        public int register_id { get; set; }
        public int max_bind { get; set; }
        public int max_used { get; set; }
        public string expiration_at { get; set; }
        public string status { get; set; }
        public string plan_type { get; set; }
        public string created_at { get; set; }
        public string updated_at { get; set; }
        /// <summary>
        /// The feature codes joined with ':'.
        /// </summary>
        public string feature { get; set; }
        public int alreadyBindCount { get; set; }
        public string hasBindCode { get; set; }
        /// <summary>
        /// The device numbers joined with ':'.
        /// </summary>
        public string used_device { get; set; }
        public string error { get; set; }
        public string limitFeature { get; set; }
    }
}
