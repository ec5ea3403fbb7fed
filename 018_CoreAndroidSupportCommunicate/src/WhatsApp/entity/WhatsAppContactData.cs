/*
 * One item of the list returned by GetWhatsAppContactDatas.
 */
using System.Collections.Generic;

namespace Core.AndroidSupport.Communicate.WhatsApp.entity
{
    public class WhatsAppContactData
    {
        public long _id;
        public List<string> contactList;
    }
}
