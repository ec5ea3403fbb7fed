/*
 * Loads contacts through the information service once the iCloud check passes. Setup failures
 * return the empty list rather than null.
 */
using GarviVo.Parsers.Information;
using GarviVo.Parsers.Information.Factory;
using GarviVo.Parsers.Information.Interface;
using System.Collections.Generic;

namespace Service.Apple.Data
{
    class DContact : DBase<ContactEntity>
    {
        protected override List<ContactEntity> OnLoadData()
        {
            List<ContactEntity> list = new List<ContactEntity>();

            IServiceContact contactService = InformationFactory.CreateServiceContact();
            if (contactService == null)
            {
                LogWarning("data service create failed");
                return list;
            }
            contactService.devicePod = Device;
            if (!contactService.OpenContactService())
            {
                LogWarning("open service failed");
                return list;
            }
            bool isGoon;
            do
            {
                // A false CheckIsIcloudOpen sets isGoon to true and breaks out. A true result
                // calls OnNeedCloseiCloud, whose false return ends the loop and abandons the load.
                if (!contactService.CheckIsIcloudOpen())
                {
                    isGoon = true;
                    break;
                }
                isGoon = OnNeedCloseiCloud();
            } while (isGoon);
            if (!isGoon)
            {
                LogWarning("icloud is opened");
                return list;
            }
            // Queried on the session opened above; the service is closed on this path after the
            // results are copied.
            var contacts = contactService.QueryContacts();
            if (null != contacts)
            {
                list.AddRange(contacts);
            }
            contactService.CloseContactService();
            return list;
        }
    }
}
