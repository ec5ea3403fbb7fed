/*
 * Holds one imported file's record: id, name, status, device serial number and path, plus time and
 * destination fields.
 */
namespace GarviVo
{
    public class ImportFileModel
    {
        /// <summary>
        /// After this constructor, every string property stays null.
        /// </summary>
        public ImportFileModel() { }

        public ImportFileModel(int Id, string Name, string Status, string SerialNumber, string FilePath)
        {
            this.ImporterId = Id;  //ID
            this.ImporterFileName = Name;  //文件名
            this.ImporterFileStatus = Status;  //刻录状态
            this.DeviceSerialNumber = SerialNumber;  //设备序列号
            this.ImporterFilePath = FilePath;  //文件路径
            // The time and destination fields start as empty strings here, not null as with the
            // parameterless constructor.
            this.ImporterFileTime = "";  //刻录时间
            this.DestinationName = "";  //产成品名称
            this.DestinationPath = "";  //产成品读取路径
        }

        public int ImporterId { get; set; }
        public string ImporterFileName { get; set; }
        public string ImporterFileStatus { get; set; }
        public string ImporterFileTime { get; set; }
        public string DeviceSerialNumber { get; set; }
        public string ImporterFilePath { get; set; }
        public string DestinationName { get; set; }
        public string DestinationPath { get; set; }
    }
}
