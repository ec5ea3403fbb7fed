extern alias android;

using System.Collections.Generic;
using System.Linq;
using Core.AndroidSupport.Communicate.Backup;
using Module.Base.Model.DataDisplayed.Data;
using Project.Enums.Data;
using Service.Android.Device;

namespace Module.Extract.Tool
{
    /// <summary>
    /// Asks the phone's helper app for the SIM card's contacts (/sim/contact, answered as the
    /// backup queries are: an IMBDevice message) and makes one contact item of each, holding the
    /// phone's contact for the export.
    /// </summary>
    public class SIMDataService : ISIMDataService
    {
        public List<DataContact> QueryContact(string deviceNumber)
        {
            return ReadContacts(deviceNumber).Select(ToDataContact).ToList();
        }

        /// <summary>
        /// The SIM card's contacts as the phone gives them; none when it answers nothing.
        /// </summary>
        public List<SELLEVEXContact> ReadContacts(string deviceNumber)
        {
            string ip = AndroidDeviceTool.Instance.GetDeviceIpAddressBySerialNumber(deviceNumber);
            byte[] answer = new HttpBackup(ip).Query(DataCategory.SIMCONTACT, false);
            if (answer == null || answer.Length == 0)
            {
                return new List<SELLEVEXContact>();
            }
            return android::IMBDevice.Parser.ParseFrom(answer).Contact.ToList();
        }

        private static DataContact ToDataContact(SELLEVEXContact contact)
        {
            var item = new DataContact
            {
                OriginalData = contact,
                Cid = contact.CId.ToString(),
                NickName = contact.CNickName?.Value,
                FullName = contact.CFullName?.Value,
            };
            foreach (SELLEVEXLabelValue phone in contact.CPhoneNumber)
            {
                item.PhoneNumber.Add(new ValueModel { Lable = phone.Label, Value = phone.Value, DataID = phone.DataId });
            }
            // A contact without a name shows its first number, as the phone's contacts do.
            if (string.IsNullOrEmpty(item.NickName) && string.IsNullOrEmpty(item.FullName))
            {
                item.FullName = contact.CPhoneNumber.FirstOrDefault()?.Value;
            }
            return item;
        }
    }
}
