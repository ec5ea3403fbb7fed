/*
 * Keeps one transfer-log XML document in static state and writes every change straight back to its
 * file. Load must run first: it loads or rebuilds the file and sets the path that SaveXML,
 * UpdateXml, UpdateXmlAttributes and CreateUseDB save to. Each file entry is an ImporterFileAction
 * element under the Transaction root, keyed by its Id child. ReadXml turns entries whose Status is
 * NotStart or Start back into ImportFileModel objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace GarviVo
{
	/// <summary>
	/// xml 操作类
	/// </summary>
	public static class XMLOperating
	{
		/// <summary>
		/// Shared by all methods; null until Load succeeds, so SaveXML, UpdateXml and ReadXml check
		/// it before use.
		/// </summary>
		private static XDocument xDoc = null;
		/// <summary>
		/// File path used for every save; stays empty until Load succeeds.
		/// </summary>
		private static string VisitPath = "";   

		//原始方式操作XML
		/// <summary>
        /// 把文件信息增加到XML中
		/// </summary>
		/// <param name="FileModel">文件信息</param>
		/// <returns>是否添加成功</returns>
        public static Boolean SaveXML(ImportFileModel FileModel)
        {

            if (xDoc != null)
            {

                int xmlCount = FileModel.ImporterId;
                // IsExist returns true when the Id is not yet present, so a duplicate Id makes
                // this method return false and adds nothing.
                if (IsExist(xmlCount.ToString()))
                {
                    try
                    {
                        // AddFirst puts new entries at the top, so later entries come first in
                        // document order and in ReadXml's result.
                        xDoc.Element("Transaction").AddFirst(new XElement("ImporterFileAction", new XElement("Id", FileModel.ImporterId), new XElement("Name", FileModel.ImporterFileName), new XElement("DestinationName", FileModel.DestinationName), new XElement("Status", FileModel.ImporterFileStatus), new XElement("CompletedTime", FileModel.ImporterFileTime), new XElement("SerialNumber", FileModel.DeviceSerialNumber), new XElement("Path", FileModel.ImporterFilePath), new XElement("DestinationPath", FileModel.DestinationPath)));
                        // Any exception while adding or saving is swallowed and reported as false.
                        xDoc.Save(VisitPath);
                        return true;
                    }
                    catch
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

		/// <summary>
		/// 加载资源库XML
		/// </summary>
		/// <param name="XMLPath">XML文件地址</param>
		public  static void Load(String XMLPath)
		{
			try
			{
				System.IO.FileInfo fileInfo = new System.IO.FileInfo(XMLPath);
				// Clears the read-only flag so later saves to the same path can write.
				fileInfo.IsReadOnly = false;
				xDoc = XDocument.Load(XMLPath);
				VisitPath = XMLPath;
			}
			catch (System.Xml.XmlException)//XML文件不完整的时候
			{
				// On malformed XML the file is overwritten with an empty Transaction root whose
				// Status attribute is NotStart, and all earlier entries are lost.
				XDocument doc = new XDocument(new XElement("Transaction",new XAttribute("Status", "NotStart")));
                doc.Save(XMLPath);
                // Loads again so xDoc and VisitPath are set from the rebuilt file.
                Load(XMLPath);
			}
		}
        /// <summary>
        /// 判断XML文件中是否存在相同的主键
        /// </summary>
        /// <param name="MarkId">主键</param>
        /// <returns>不存在时返回true</returns>
        public static Boolean IsExist(string MarkId)
        {
            // Only ImporterFileAction elements are searched, so ImportDBAction entries never count
            // as duplicates.
            var q = from p in xDoc.Descendants("ImporterFileAction")
					where p.Element("Id").Value == MarkId
					select new { Name = p.Element("Name").Value };

            if (q.Count() > 0)
            {
                return false;
            }
			return true;
        }
		/// <summary>
		/// 读取未完成传输的列表
		/// </summary>
        public static List<ImportFileModel> ReadXml()
        {
			// Stays null when Load has not run, so callers get null rather than an empty list in
			// that case.
			List<ImportFileModel> lstImportFileModel = null;
			if (xDoc != null)
			{
				 lstImportFileModel = new List<ImportFileModel>();
				// Completed entries are skipped; only entries whose transfer is pending or in
				// progress are returned.
				var q = from p in xDoc.Descendants("ImporterFileAction")
							where p.Element("Status").Value == "NotStart" || p.Element("Status").Value == "Start"
						select p;
				if (q != null)
				{
					foreach (var p in q)
					{
						ImportFileModel FileModel = new ImportFileModel();
						var Id = p.Element("Id").Value;
						// An empty Id becomes 0; non-numeric text makes Convert.ToInt32 throw.
						FileModel.ImporterId = Id != "" ? Convert.ToInt32(Id) : 0;
						FileModel.ImporterFileName = p.Element("Name").Value;
						FileModel.DestinationName = p.Element("DestinationName").Value;
						FileModel.ImporterFileStatus = p.Element("Status").Value;
						FileModel.ImporterFileTime = p.Element("CompletedTime").Value;
						FileModel.DeviceSerialNumber = p.Element("SerialNumber").Value;
						FileModel.ImporterFilePath = p.Element("Path").Value;
						FileModel.DestinationPath = p.Element("DestinationPath").Value;
						lstImportFileModel.Add(FileModel);
					}
				}
			}
			return lstImportFileModel;
        }
        //枚举封装操作字段类型
        public enum Operat
        {
            All, DestinationName, Status, CompletedTime, DestinationPath
        };
        //枚举文件传输状态
		public enum Status
        {
            NotStart, Start, Completed
        };

		/// <summary>
		/// Holds the Id of the most recent UpdateXml call.
		/// </summary>
		public static int OperatNum = 0;
        /// <summary>
        /// 编辑XML文件
        /// </summary>
        /// <param name="FileModel">文件信息</param>
        /// <param name="UpdateType">编辑类型</param>
        /// <returns>编辑状态</returns>
        public static Boolean UpdateXml(ImportFileModel FileModel, string UpdateType)
        {
            try
            {
                if (xDoc == null)
                {
                    return false;
                }
                if (string.IsNullOrEmpty(VisitPath))
                {
                    return false;
                }
                
                // Set before the lookup, so it changes even when no entry matches.
                XMLOperating.OperatNum=FileModel.ImporterId;
                // Every entry with this Id is updated, so duplicates written outside SaveXML would
                // all change.
                var elements = from p in xDoc.Descendants("ImporterFileAction")
                               where
                                (p.Element("Id").Value == FileModel.ImporterId.ToString())
                               select p;

                foreach (var p in elements)
                {
                    // UpdateType is matched against Operat names, e.g. "Status" writes
                    // ImporterFileStatus. Any other string, including "All", changes nothing, but
                    // the file is still saved and true returned.
                    if (UpdateType == XMLOperating.Operat.DestinationName.ToString())
                    {//写入新修改的文件名
                        p.Element("DestinationName").Value = FileModel.DestinationName;
                    }
                    else if (UpdateType == XMLOperating.Operat.DestinationPath.ToString())
                    {//写入目标的地址
                        p.Element("DestinationPath").Value = FileModel.DestinationPath;
                    }
                    else if (UpdateType == XMLOperating.Operat.CompletedTime.ToString())
                    {//写入完成时间
                        p.Element("CompletedTime").Value = FileModel.ImporterFileTime;
                    }
                    else if(UpdateType == XMLOperating.Operat.Status.ToString())
                    {//写入文件状态
                        p.Element("Status").Value =FileModel.ImporterFileStatus;
                    }
                }
                // Saves even when no entry matched the Id.
                xDoc.Save(VisitPath);

                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// 将根节点的Status属性设为Completed,标识传输结束
        /// </summary>
        /// <returns>编辑状态</returns>
        public static Boolean UpdateXmlAttributes()
        {
            try
            {
                // If Load has not run or the root has no Status attribute, the exception is caught
                // and false is returned.
                xDoc.Root.Attribute("Status").Value = "Completed";
                xDoc.Save(VisitPath);
                return true;
            }
            catch (Exception)
            {

            }
            return false;
        }

        /// <summary>
		/// 添加数据库更新文件类型
        /// </summary>
        /// <param name="UserDBName">数据库类型</param>
        public static Boolean CreateUseDB(string UserDBName)
        {
            // Adds the ImportDBAction element at the top of the root. Unlike the other writers it
            // neither checks xDoc nor catches errors, and it always returns true when it
            // completes.
            xDoc.Element("Transaction").AddFirst(new XElement("ImportDBAction",new XAttribute("type", UserDBName)));
            xDoc.Save(VisitPath);
            return true;
        }
    }
}
