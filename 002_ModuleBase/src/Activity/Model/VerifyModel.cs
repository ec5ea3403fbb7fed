namespace Module.Base.Activity.Model
{
    /// <summary>
    /// 验证传值
    /// </summary>
    public  class VerifyModel
    {
       /// <summary>
       /// 功能ID
       /// </summary>
        public string Feature { get; set; }

        /// <summary>
        /// 是否跳过 设备验证
        /// </summary>
        public bool isToDevice { get; set; }

        /// <summary>
        /// 备份任务的ID
        /// </summary>
        public string DeviceID { get; set; }
    }
}
