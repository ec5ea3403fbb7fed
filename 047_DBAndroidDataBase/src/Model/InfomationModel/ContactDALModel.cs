using System.Collections.Generic;

namespace DB.AndroidDataBase.Model.InfomationModel
{
    /// <summary>
    /// One contact of an Android phone with its numbers and addresses.
    /// </summary>
    public class ContactDALModel
    {
        public string ContactName { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string NickName { get; set; }

        public string Note { get; set; }

        public List<LabelValueDALModel> PhoneNumber { get; set; } = new List<LabelValueDALModel>();

        public List<LabelValueDALModel> EmailAddress { get; set; } = new List<LabelValueDALModel>();

        public List<LabelValueDALModel> ImAddress { get; set; } = new List<LabelValueDALModel>();

        public List<LabelValueDALModel> WebSites { get; set; } = new List<LabelValueDALModel>();
    }
}
