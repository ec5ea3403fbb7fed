/*
 * Exports each selected call group as its own HTML page. HistoryToExport walks the group
 * collection. For each group, AddSignleCall loads an embedded page template through GetHtmlData,
 * turns the group's checked calls into HtmlCallModel items and serializes them to JSON. It then
 * writes the template with its REPLACE_DATA placeholder replaced by a script object literal, and
 * EscapeJsString keeps the group title inside its quoted string. _savePath, _count, _index and
 * stopFlag come from HistoryExport, and base.HistoryToExport is called before anything else.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using Project.Enums.Data;
using Project.Enums.SocialApp;
using Service.Export.Model.SocailModel;
using Service.Export.Style;
using ExportBase = Service.Export.ExportService.ExportBase;

namespace Service.Export.Tool.CallHistoryExport
{
    public class CallHistoryToHTML : HistoryExport
    {
        public override void HistoryToExport()
        {
            base.HistoryToExport();
            // A preset _savePath wins; the default call-log export folder applies only when none
            // is set.
            if (_savePath == null)
            {
                _savePath = ExportBase.GetExportPath(DataCategory.CallLog);
            }
            // The progress total counts only groups whose IsChecked is exactly true.
            _count = socialDetailModel.CallCollection.Count(prop => prop.IsChecked == true);
            foreach (SocialCallGroupModel callGroup in socialDetailModel.CallCollection)
            {
                // Groups with a null call list are skipped without advancing _index.
                if (callGroup.IsChecked != false && callGroup.CallList != null)
                {
                    // When a stop is requested, everything already written under the save path is
                    // deleted and no further group is exported.
                    if (stopFlag)   //停止信号
                    {
                        //清除导出的HTML以及资源
                        DirectoryInfo dirInfo = new DirectoryInfo(_savePath);
                        var fileInfos = dirInfo.GetFiles("*.*", SearchOption.AllDirectories);
                        foreach (var info in fileInfos)
                        {
                            File.Delete(info.FullName);
                        }
                        break;
                    }

                    AddSignleCall(callGroup);
                    // _index counts exported groups and is advanced before the progress event
                    // fires.
                    _index++;
                    //当前进度计算
                    ProgressValueEvent();
                }
            }
            if (stopFlag)
            {
                // After a stop, CleanExportPath runs in addition to the file deletion done inside
                // the loop.
                CleanExportPath();
            }
        }

        /// <summary>
        /// 单个通话信息json
        /// </summary>
        /// <param name="callGroup"></param>
        private void AddSignleCall(SocialCallGroupModel callGroup)
        {
            // A null template means no page is written for this group, and nothing reports the
            // skip to the caller.
            byte[] byteData = GetHtmlData();

            //初始化拷贝出内容 替换验证数据
            if (byteData != null)
            {
                string tempHtmlContent = Encoding.UTF8.GetString(byteData);
                string saveFilePath = GetNewSavePath(Path.Combine(_savePath, callGroup.CallTitle), ".html");
                //record
                List<HtmlCallModel> _chatRecordList = new List<HtmlCallModel>();


                //message
                foreach (SocialCallModel message in callGroup.CallList)
                {
                    // A call with IsChecked null is left out; only an explicit true includes it.
                    if (message.IsChecked != null && message.IsChecked.Value)
                    {
                        HtmlCallModel HtmlRecord = new HtmlCallModel();
                        HtmlRecord._dateTimeStr = message.DatetimeStr;
                        HtmlRecord._poneNumber = message.PhoneNumber;
                        HtmlRecord._callType = message.CallType;
                        _chatRecordList.Add(HtmlRecord);
                    }
                }
                //转成json /////
                ExportResource(Path.Combine(_savePath, "img"));

                var callStr = "";
                using (MemoryStream ms = new MemoryStream())
                {
                    // Only the [DataMember] properties are written, so each call becomes an object
                    // with string values under the keys type, phoneNumber and time.
                    new DataContractJsonSerializer(typeof(List<HtmlCallModel>)).
                        WriteObject(ms, _chatRecordList);
                    // WriteObject leaves the stream at its end, so Position must be reset to 0 or
                    // ReadToEnd would return an empty string.
                    ms.Position = 0;
                    using (StreamReader reader = new StreamReader(ms, Encoding.UTF8))
                    {
                        callStr = reader.ReadToEnd();
                    }
                }
                // For example, a title of Bob gives
                // {'call':[...],'callname':'Bob','chattype':'GROUP'}. The title is escaped so that
                // it stays inside its string.
                string jsonReplace = string.Format("{0}'call':{1},'callname':'{2}','chattype':'{3}'{4}",
                    "{", callStr, EscapeJsString(callGroup.CallTitle), "GROUP", "}");
                // Every occurrence of the placeholder is replaced, and a template without it is
                // saved unchanged. The result mixes single-quoted keys with the serializer's
                // double-quoted JSON, so the template must read it as a JavaScript literal rather
                // than as strict JSON.
                tempHtmlContent = tempHtmlContent.Replace("REPLACE_DATA", jsonReplace);

                //保存html文件
                using (FileStream fs = new FileStream(saveFilePath, FileMode.Create, FileAccess.ReadWrite, FileShare.Read))
                {
                    // FileMode.Create truncates any file already at that path, and the page is
                    // written as UTF-8.
                    byte[] byteArry = Encoding.UTF8.GetBytes(tempHtmlContent);
                    fs.Write(byteArry, 0, byteArry.Length);
                }
            }

        }

        /// <summary>
        /// Reads the embedded template into memory in 1 MB chunks; it returns null if the resource
        /// is missing or if any exception occurs while reading.
        /// </summary>
        private byte[] GetHtmlData()
        {
            byte[] validData = null;
            try
            {
                Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Service.Export.Tool.Resource.CallHtmlData");
                if (stream != null)
                {
                    using (MemoryStream ms = new MemoryStream())
                    {
                        var buffer = new byte[1024 * 1024];
                        var bytesRead = 0;
                        while ((bytesRead = stream.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            ms.Write(buffer, 0, bytesRead);
                        }
                        validData = ms.ToArray();
                    }
                    stream.Dispose();
                    stream.Close();
                }
            }
            catch (Exception e)
            {

            }
            return validData;
        }

        /// <summary>
        /// Encodes text for use inside a quoted script string in the page.
        /// </summary>
        private static string EscapeJsString(string value)
        {
            // A null title becomes an empty string, giving 'callname':''.
            if (value == null)
            {
                return "";
            }
            StringBuilder sb = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                // Quotes and the backslash would end or alter the string, and < > & could let text
                // such as </script> close the script element. Control characters, U+2028 and
                // U+2029 are escaped so that no line break or invisible character lands raw inside
                // the literal.
                if (c == '\\' || c == '\'' || c == '"' || c == '<' || c == '>' || c == '&'
                    || c < 0x20 || c == '\u2028' || c == '\u2029')
                {
                    sb.AppendFormat("\\u{0:x4}", (int)c);
                }
                else
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }


    }
    /// <summary>
    /// json解析用
    /// </summary>
    [DataContract]
    public class HtmlCallModel
    {
        /// <summary>
        /// 通话类型
        /// </summary>
        public CallEnum _callType;
        /// <summary>
        /// 电话号码
        /// </summary>
        public string _poneNumber;
        /// <summary>
        /// Datetime
        /// </summary>
        public string _dateTimeStr;

        /// <summary>
        /// 聊天类型
        /// </summary>
        [DataMember(Name = "type")]
        public string ChatTypeString
        {
            // Gives the enum member's name, such as "Missed"; a value with no named member
            // serializes as its number in text.
            get { return _callType.ToString(); }
            // The empty setter is here because the data contract serializer requires a set
            // accessor on serialized properties; reading JSON back would drop the values.
            set { ;}
        }
        /// <summary>
        /// pone
        /// </summary>
        [DataMember(Name = "phoneNumber")]
        public string PhoneNumber
        {
            get { return _poneNumber; }
            set { ;}
        }
        /// <summary>
        /// 聊天时间
        /// </summary>
        [DataMember(Name = "time")]
        public string DateTimeStr
        {
            get { return _dateTimeStr; }
            set { ;}
        }
    }
}
