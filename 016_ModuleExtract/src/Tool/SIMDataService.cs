using System.Collections.Generic;
using System.Linq;
using System.Text;
using Core.AndroidSupport.Communicate.Backup;
using Core.AndroidSupport.Model;
using Module.Base.Model.DataDisplayed.Data;
using Newtonsoft.Json;
using Project.Enums.Data;
using Service.Android.Device;

namespace Module.Extract.Tool
{
    /// <summary>
    /// Asks the phone's helper app for the SIM card's contacts (/sim/contact: a JSON array of
    /// contacts, as /contact/list gives them) and makes one contact item of each.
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
        public List<HttpContactModel> ReadContacts(string deviceNumber)
        {
            string ip = AndroidDeviceTool.Instance.GetDeviceIpAddressBySerialNumber(deviceNumber);
            byte[] answer = new HttpBackup(ip).Query(DataCategory.SIMCONTACT, false);
            if (answer == null || answer.Length == 0)
            {
                return new List<HttpContactModel>();
            }
            return JsonConvert.DeserializeObject<List<HttpContactModel>>(Encoding.UTF8.GetString(answer)) ?? new List<HttpContactModel>();
        }

        private static DataContact ToDataContact(HttpContactModel contact)
        {
            var item = new DataContact
            {
                OriginalData = contact,
                Cid = contact.id,
                FullName = contact.displayname?.value,
            };
            foreach (HttpLableValues phone in contact.phoneData ?? new List<HttpLableValues>())
            {
                item.PhoneNumber.Add(new ValueModel { Lable = phone.lable, Value = phone.value, DataID = (int)phone.dataid });
            }
            // A contact without a name shows its first number, as the phone's contacts do.
            if (string.IsNullOrEmpty(item.FullName))
            {
                item.FullName = item.PhoneNumber.FirstOrDefault()?.Value;
            }
            return item;
        }
    }
}
