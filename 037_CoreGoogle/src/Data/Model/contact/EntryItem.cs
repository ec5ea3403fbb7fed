using System.Collections.Generic;

namespace Core.Google.Data.Model.contact
{
    /// <summary>
    /// One contact of the Google account; the parts below are its fields as the service names them.
    /// </summary>
    public class EntryItem
    {
        public ContactName contactName { get; set; }

        public ContactNickName contactNickName { get; set; }

        public ContactContent content { get; set; }

        public List<Organization> organization { get; set; }

        public List<Email> email { get; set; }

        public List<PostalAddress> postalAddress { get; set; }

        public List<Website> website { get; set; }

        public List<ContactRelation> contactRelation { get; set; }

        public List<PhoneNumber> phoneNumber { get; set; }

        public ContactBirthday contactBirthday { get; set; }
    }

    public class ContactName
    {
        public FullName fullName { get; set; }
    }

    public class FullName
    {
        public string name { get; set; }
    }

    public class ContactNickName
    {
        public string nickName { get; set; }
    }

    public class ContactContent
    {
        public string remark { get; set; }
    }

    public class Organization
    {
        public OrgName orgName { get; set; }

        public OrgTitle orgTitle { get; set; }
    }

    public class OrgName
    {
        public string orgName { get; set; }
    }

    public class OrgTitle
    {
        public string orgTitle { get; set; }
    }

    public class Email
    {
        public string label { get; set; }

        public string address { get; set; }
    }

    public class PostalAddress
    {
        public string label { get; set; }

        public TextValue formattedAddress { get; set; }
    }

    /// <summary>
    /// A text field the service wraps in an object ({"t": "..."}).
    /// </summary>
    public class TextValue
    {
        public string t { get; set; }
    }

    public class Website
    {
        public string label { get; set; }

        public string href { get; set; }
    }

    public class ContactRelation
    {
        public string label { get; set; }

        public string t { get; set; }
    }

    public class PhoneNumber
    {
        public string label { get; set; }

        public string phoneNumber { get; set; }
    }

    public class ContactBirthday
    {
        public string when { get; set; }
    }
}
