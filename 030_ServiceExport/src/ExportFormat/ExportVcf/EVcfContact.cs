using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Service.Export.Model;
using Utilities.FileOperation;

namespace Service.Export.ExportFormat.ExportVcf
{
    /// <summary>
    /// Writes contacts as vCard 3.0 cards into one UTF-8 Contact.vcf, one card a contact; each
    /// label of a phone, mail, address or site becomes the line's TYPE.
    /// </summary>
    internal class EVcfContact : EFormatBase
    {
        public override void StartExport<T>(List<T> data, string savePath)
        {
            var model = data?.OfType<EContactModel>().ToList();

            if (model == null)
            {
                return;
            }

            TotalCount = model.Count;
            Directory.CreateDirectory(savePath);
            var filePath = FileTool.GetAvailableFilePath(Path.Combine(savePath, "Contact.vcf"));
            var content = new StringBuilder();
            foreach (var item in model)
            {
                OnExportNameEvent(item.FullName);
                content.Append(CreateSingleContent(item));
                ++SuccessCount;
                OnExportProgressEvent((SuccessCount / TotalCount) * 100);
            }
            FileTool.CreateFile(filePath, stream =>
            {
                using (var streamWriter = new StreamWriter(stream, new UTF8Encoding(false)))
                {
                    streamWriter.Write(content.ToString());
                }
            },
            error =>
            {
                // One shared file: a failed write fails every contact.
                base.WriteWarning($"save <{error.path}> failed: {error.exception.Message}");

                model.ForEach(p => { OnExportSignleFailedEvent(p); });
                SuccessCount = 0;
            });
        }

        private string CreateSingleContent(EContactModel model)
        {
            var sb = new StringBuilder();
            sb.Append("BEGIN:VCARD\r\nVERSION:3.0\r\n");
            sb.Append("FN:" + Escape(model.FullName) + "\r\n");
            sb.Append("N:" + Escape(model.LastName) + ";" + Escape(model.FirstName) + ";" + Escape(model.MiddleName) + ";;\r\n");
            AppendLine(sb, "NICKNAME", model.NickName);
            if (!string.IsNullOrEmpty(model.CompanyName) || !string.IsNullOrEmpty(model.CompanyDepartment))
            {
                sb.Append("ORG:" + Escape(model.CompanyName) + ";" + Escape(model.CompanyDepartment) + "\r\n");
            }
            AppendLine(sb, "TITLE", model.CompanyPosition);
            AppendLine(sb, "BDAY", model.Birthday?.ToString("yyyy-MM-dd"));
            AppendLine(sb, "NOTE", model.Note);
            model.PhoneNumber.ForEach(p => AppendLabeled(sb, "TEL", p, p.Value));
            model.Email.ForEach(p => AppendLabeled(sb, "EMAIL", p, p.Value));
            model.FullAddresses.ForEach(p => AppendLabeled(sb, "ADR", p, ";;" + Escape(p.Value) + ";;;;", false));
            model.Website.ForEach(p => AppendLabeled(sb, "URL", p, p.Value));
            model.InstantMessaging.ForEach(p => AppendLabeled(sb, "IMPP", p, p.Value));
            model.RelatedPerson.ForEach(p => AppendLabeled(sb, "X-ABRELATEDNAMES", p, p.Value));
            if (model.Head != null && model.Head.Length > 0)
            {
                sb.Append("PHOTO;ENCODING=b;TYPE=JPEG:" + Convert.ToBase64String(model.Head) + "\r\n");
            }
            sb.Append("END:VCARD\r\n");
            return sb.ToString();
        }

        private static void AppendLine(StringBuilder sb, string name, string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                sb.Append(name + ":" + Escape(value) + "\r\n");
            }
        }

        private static void AppendLabeled(StringBuilder sb, string name, KeyValue item, string value, bool escape = true)
        {
            if (string.IsNullOrEmpty(item.Value))
            {
                return;
            }
            var type = item.Key.Trim().Replace(";", "").Replace(":", "").Replace(",", "");
            sb.Append(name + (type.Length > 0 ? ";TYPE=" + type.ToUpper() : "") + ":" + (escape ? Escape(value) : value) + "\r\n");
        }

        /// <summary>
        /// vCard text escaping: backslash, comma, semicolon and line breaks.
        /// </summary>
        private static string Escape(string value)
        {
            return (value ?? "").Replace("\\", "\\\\").Replace(",", "\\,").Replace(";", "\\;").Replace("\r\n", "\\n").Replace("\n", "\\n");
        }
    }
}
