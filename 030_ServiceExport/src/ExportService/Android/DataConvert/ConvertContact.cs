/*
 * Converts contact data between record shapes for the two export directions.
 * ConvertToExportToDeviceModel checks each input item's runtime type. Database records, universal
 * contact entities and vCard file paths become SELLEVEXContact messages, existing SELLEVEXContact
 * items pass through unchanged, and items of any other type are dropped. ConvertToExportToPCModel
 * turns SELLEVEXContact or ContactDALModel items into EContactModel records. For each record it
 * picks a display name from GetAvailableName, falling back to the first phone number and then to
 * the literal "Contact". CreateLable is the shared helper that builds label/value pairs for the
 * device direction.
 */
using DB.AndroidDataBase.Model.InfomationModel;
using Google.Protobuf;
using GarviVo.Parsers.Information;
using Service.Export.ExportService.Android.DataAnalysis;
using Service.Export.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Utilities;
using Utilities.Extensions;

namespace Service.Export.ExportService.Android.DataConvert
{
    /// <summary>
    /// Turns contact sources into device records (SELLEVEXContact) or desktop export records
    /// (EContactModel), depending on the export direction.
    /// </summary>
    internal class ConvertContact : ConvertBase
    {
        /// <summary>
        /// Output keeps input order, but one file path can add many contacts or none, so the result
        /// count need not match the input count.
        /// </summary>
        internal override List<object> ConvertToExportToDeviceModel(List<object> list)
        {
            List<SELLEVEXContact> contacts = new List<SELLEVEXContact>();
            foreach (var model in list)
            {
                if (model is ContactDALModel cm)
                {
                    contacts.Add(ConverToDeviceModel(cm));
                }
                else if (model is string file)
                {
                    contacts.AddRange(ConverToDeviceModel(file));
                }
                else if(model is ContactEntity universal)
                {
                    contacts.Add(ConverToDeviceModel(universal));
                }
                else if (model is SELLEVEXContact device)
                {
                    contacts.Add(device);
                }
            }
            // OfType<object> turns the typed list back into the List<object> the base signature
            // requires.
            return contacts.OfType<object>().ToList();
        }


        /// <summary>
        /// Copies only names, nickname, note, phones, emails, IM addresses and websites; null
        /// scalar names become "" so the message fields always get a string.
        /// </summary>
        private SELLEVEXContact ConverToDeviceModel(ContactDALModel model)
        {
            SELLEVEXContact contact = new SELLEVEXContact()
            {
                CFirstName = new SELLEVEXLabelValue() { Value = model.FirstName ?? "" },
                CLastName = new SELLEVEXLabelValue() { Value = model.LastName ?? "" },
                CNickName = new SELLEVEXLabelValue() { Value = model.NickName ?? "" },//昵称（新增）
                CNote = new SELLEVEXLabelValue() { Value = model.Note ?? "" },//备注（新增）
            };
            // The ?. skips a null list entirely; each entry's Lable and Value are copied as they
            // are, in list order.
            model.PhoneNumber?.ForEach(p => contact.CPhoneNumber.Add(new SELLEVEXLabelValue { Label = p.Lable, Value = p.Value }));
            model.EmailAddress?.ForEach(p => contact.CEmail.Add(new SELLEVEXLabelValue() { Label = p.Lable, Value = p.Value }));
            model.ImAddress?.ForEach(p => contact.CIM.Add(new SELLEVEXLabelValue() { Label = p.Lable, Value = p.Value }));
            model.WebSites?.ForEach(p => contact.CWebsite.Add(new SELLEVEXLabelValue() { Label = p.Lable, Value = p.Value }));
            return contact;
        }
        /// <summary>
        /// Unlike the DAL mapping, this keeps RowID as CId and also carries middle name, head
        /// image, addresses, company, dates and related names.
        /// </summary>
        private SELLEVEXContact ConverToDeviceModel(ContactEntity universal)
        {
            var cdata   = new SELLEVEXContact
            {
                CId       = universal.RowID,
                CMiddleName   = CreateLable("", universal.MiddleName),
                CFirstName    = CreateLable("", universal.FirstName),
                CLastName     = CreateLable("", universal.LastName),
            };
            // The image bytes are read through a MemoryStream into a ByteString; a null image
            // leaves CHeadImage unset.
            if(universal.Image!=null)
            {
                cdata.CHeadImage=new SELLEVEXLabelValue() { Data = ByteString.FromStream(new MemoryStream( universal.Image)) };
            }
            universal.EmailAddressList?.ForEach(p => cdata.CEmail.Add(new SELLEVEXLabelValue { Label = p.Type??"", Value = p.Value??"" }));
            universal.PhoneNumberList?.ForEach(p => cdata.CPhoneNumber.Add(new SELLEVEXLabelValue { Label = p.Type ?? "", Value = p.Value ?? "" }));
            // Only city, country, postal code and street are carried over, each with "" in place
            // of null.
            universal.AddressLit?.ForEach(p => cdata.CAddress.Add(new SELLEVEXContact.Types.Address {City=p.City??"",Country=p.Country??"",PostalCode=p.PostalCode??"",Street=p.Street??"" }));
            // Company, nickname and notes are assigned only when non-null, so a null source leaves
            // those message fields at their defaults.
            if (universal.CompanyName != null)
                cdata.CCompany = new SELLEVEXLabelValue { Value = universal.CompanyName ?? "" };
            if (universal.Nickname != null)
                cdata.CNickName = new SELLEVEXLabelValue { Value = universal.Nickname ?? "" };
            if (universal.Notes != null)
                cdata.CNote = new SELLEVEXLabelValue { Value = universal.Notes??"" };

            universal.UrlList?.ForEach(p => cdata.CWebsite.Add(new SELLEVEXLabelValue {  Value = p.Value ?? "",Label= p.Type ?? "" }));
            // Each date is converted to UTC and formatted with the current culture's ToString(); a
            // null date gives "".
            universal.DateList?.ForEach(p => cdata.CDate.Add(new SELLEVEXLabelValue {Value=p.Value?.ToUniversalTime().ToString() ?? "" ,Label = p.Type ?? "" }));
            universal.RelatedNameList?.ForEach(p => cdata.CRelation.Add(new SELLEVEXLabelValue { Label = p.Type??"", Value = p.Value??"" }));
            return cdata;
        }

        /// <summary>
        /// Parses a vCard file with AnalysisVCF and builds one device contact per parsed entry; an
        /// empty or nonexistent path yields an empty list rather than an error.
        /// </summary>
        private List<SELLEVEXContact> ConverToDeviceModel(string filePath)
        {

            //判断是否存在临时导出vcf文件
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
            {
                return new List<SELLEVEXContact>();
            }
            List<SELLEVEXContact> listCon = new List<SELLEVEXContact>();
            //解析联系人文件为联系人列表中的联系人
            var contactList = new AnalysisVCF().AnalysisFile(filePath);
            foreach (var item in contactList)
            {
                SELLEVEXContact contact = new SELLEVEXContact();
                // Every scalar goes through CreateLable, so a null or empty field leaves Value
                // unset instead of storing an empty string.
                contact.CFullName = CreateLable("", item.FullName);
                contact.CMiddleName = CreateLable("", item.MiddleName);
                contact.CFirstName = CreateLable("", item.FirstName);
                contact.CLastName = CreateLable("", item.LastName);
                contact.CCompany = CreateLable("", item.CompanyName);
                contact.CDepartment = CreateLable("", item.CompanyDepartment);
                contact.CJob = CreateLable("", item.CompanyPosition);
                contact.CNickName = CreateLable("", item.NickName);
                contact.CNote = CreateLable("", item.Note);
                // A head image is attached only when it has bytes; CopyFrom copies the array into
                // the ByteString and the entry is marked IsDelete.
                if (item.Head != null && item.Head.Length > 0)
                {
                    contact.CHeadImage = new SELLEVEXLabelValue()
                    {
                        Data = ByteString.CopyFrom(item.Head),
                        IsDelete = true
                    };
                }
                // The birthday becomes a single unlabeled entry, and only when its text is
                // non-empty.
                if (!String.IsNullOrEmpty(item.BirthdayString))
                {
                    contact.CBirthday.Add(new SELLEVEXLabelValue()
                    {
                        Value = item.BirthdayString,
                    });
                }
                // Only email labels get "" in place of a null key; the other lists copy Key and
                // Value directly.
                item.Email.ForEach(p => contact.CEmail.Add(new SELLEVEXLabelValue { Label = p.Key ?? "", Value = p.Value }));
                // Addresses stay as one unsplit string in AllAddress, not as street, city and
                // country parts.
                item.FullAddresses.ForEach(p => contact.CAddress.Add(new SELLEVEXContact.Types.Address { AllAddress = p.Value }));
                item.InstantMessaging.ForEach(p => contact.CIM.Add(new SELLEVEXLabelValue { Label = p.Key, Value = p.Value }));
                item.PhoneNumber.ForEach(p => contact.CPhoneNumber.Add(new SELLEVEXLabelValue { Label = p.Key, Value = p.Value }));
                item.RelatedPerson.ForEach(p => contact.CRelation.Add(new SELLEVEXLabelValue { Label = p.Key, Value = p.Value }));
                item.Website.ForEach(p => contact.CWebsite.Add(new SELLEVEXLabelValue { Label = p.Key, Value = p.Value }));

                listCon.Add(contact);
            }
            return listCon;
        }

        /// <summary>
        /// Value ends up as the last non-empty string in value, or stays unset if there is none;
        /// for example CreateLable("", null, "Ann", "") gives Label "" and Value "Ann".
        /// </summary>
        private SELLEVEXLabelValue CreateLable(string lable,params string[] value)
        {
            var labelValue = new SELLEVEXLabelValue();
            labelValue.Label = lable ?? "";//新增
            foreach (var va in value)
            {
                if (!String.IsNullOrEmpty(va))
                {
                    labelValue.Value = va ?? "";
                }
            }
            return labelValue;
        }

        /// <summary>
        /// Only SELLEVEXContact and ContactDALModel items are converted here; file paths,
        /// ContactEntity objects and other types are silently skipped.
        /// </summary>
        internal override List<object> ConvertToExportToPCModel(List<object> list)
        {
            List<EContactModel> contacts = new List<EContactModel>();
            foreach (var obj in list)
            {
                if (obj is SELLEVEXContact contact)
                {
                    contacts.Add(ConvertToPCModel(contact));
                }
                else if (obj is ContactDALModel dal)
                {
                    contacts.Add(ConvertToPCModel(dal));
                }
            }
            return contacts.OfType<object>().ToList();
        }

        private EContactModel ConvertToPCModel(SELLEVEXContact contact)
        {
            EContactModel model = new EContactModel();
            // Name candidates are the full name, then middle + last + first joined with no
            // separator (null parts concatenate as empty), then the nickname; for example middle
            // "", last "Li", first "Wei" gives "LiWei".
            var fullName = GetAvailableName(contact.CFullName?.Value,
                contact.CMiddleName?.Value + contact.CLastName?.Value + contact.CFirstName?.Value, contact.CNickName?.Value);
            if (fullName.IsNullOrEmpty())
            {
                // When no name candidate is usable, the first phone number becomes the display
                // name, and "Contact" is the last resort.
                fullName = contact.CPhoneNumber?.FirstOrDefault()?.Value;
                if (fullName.IsNullOrEmpty())
                {
                    fullName = "Contact";
                }
            }

            model.FirstName = contact.CFirstName?.Value;
            model.MiddleName = contact.CMiddleName?.Value;
            model.LastName = contact.CLastName?.Value;
            model.FullName = fullName;
            model.BirthdayString = contact.CBirthday?.FirstOrDefault()?.Value;
            model.CompanyName = contact.CCompany?.Value;
            model.CompanyDepartment = contact.CDepartment?.Value;
            model.CompanyPosition = contact.CJob?.Value;
            // Each repeated field is copied entry by entry with its Label becoming the Key.
            contact.CEmail?.ToList().ForEach(p => model.Email.Add(new KeyValue { Key = p.Label, Value = p.Value }));
            // Address parts are joined with single spaces whether or not they are empty, so an
            // address with only City "Paris" becomes " Paris  ".
            contact.CAddress?.ToList().ForEach(p => model.FullAddresses.Add(new KeyValue { Key = p.Label, Value = p.Street + " " + p.City + " " + p.Region + " " + p.Country }));
            contact.CIM?.ToList().ForEach(p => model.InstantMessaging.Add(new KeyValue { Key = p.Label, Value = p.Value }));
            model.NickName = contact.CNickName?.Value;
            model.Note = contact.CNote?.Value;
            contact.CPhoneNumber?.ToList().ForEach(p => model.PhoneNumber.Add(new KeyValue { Key = p.Label, Value = p.Value }));
            contact.CRelation?.ToList().ForEach(p => model.RelatedPerson.Add(new KeyValue { Key = p.Label, Value = p.Value }));
            contact.CWebsite?.ToList().ForEach(p => model.Website.Add(new KeyValue { Key = p.Label, Value = p.Value }));

            return model;
        }

        /// <summary>
        /// Name candidates here are ContactName, then FirstName + LastName, then NickName; for
        /// example FirstName "Ann" with a null LastName gives "Ann".
        /// </summary>
        private EContactModel ConvertToPCModel(ContactDALModel contact)
        {
            var fullName = GetAvailableName(contact.ContactName, contact.FirstName + contact.LastName, contact.NickName);
            if (fullName.IsNullOrEmpty())
            {
                fullName = contact.PhoneNumber?.FirstOrDefault()?.Value;
                if (fullName.IsNullOrEmpty())
                {
                    fullName = "Contact";
                }
            }
            // Only the names and the note are set as scalars; nickname, birthday and company are
            // not carried from the DAL record.
            EContactModel model = new EContactModel()
            {
                FullName = fullName,
                FirstName = contact.FirstName,
                LastName = contact.LastName,
                Note = contact.Note
            };
            // Each list entry's Lable becomes the Key and its Value is copied unchanged.
            contact.EmailAddress.ForEach(p => model.Email.Add(new KeyValue { Key = p.Lable, Value = p.Value }));
            contact.ImAddress.ForEach(p => model.InstantMessaging.Add(new KeyValue { Key = p.Lable, Value = p.Value }));
            contact.PhoneNumber.ForEach(p => model.PhoneNumber.Add(new KeyValue { Key = p.Lable, Value = p.Value }));
            contact.WebSites.ForEach(p => model.Website.Add(new KeyValue { Key = p.Lable, Value = p.Value }));

            return model;
        }
    }
}
