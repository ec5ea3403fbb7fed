/*
 * A contact contract bound to a ZenteVan device, with open and close calls, a count query and an
 * iCloud check. InsertContacts returns a list of ContactEntity, while modify and delete return
 * only a bool.
 */
using System.Collections.Generic;
using GarviVo.Parsers.Information.Model;

namespace GarviVo.Parsers.Information.Interface
{
    public interface IServiceContact:IContactBase
    {
        object getContactObject();
        ZenteVan devicePod { get; set; }

        bool CheckIsIcloudOpen();

        List<ContactEntity> InsertContacts(List<ContactEntity> contacts);
        bool ModifyContacts(List<ContactEntity> contacts);
        bool DeleteContacts(List<ContactEntity> contacts);
        int QueryContactsCount();
        bool OpenContactService();
        void CloseContactService();
    }
}
