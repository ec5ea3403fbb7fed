/*
 * A minimal contact contract: one method returning a list of ContactEntity.
 */
using System.Collections.Generic;
using GarviVo.Parsers.Information.Model;

namespace GarviVo.Parsers.Information.Interface
{
   public interface IContactBase
    {
       List<ContactEntity> QueryContacts();

    }
}
