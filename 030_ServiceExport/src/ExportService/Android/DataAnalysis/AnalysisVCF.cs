/*
 * Parses vCard files into EContactModel objects, one per BEGIN:VCARD … END:VCARD block.
 * AnalysisFile detects the text encoding and reads the lines. It rejoins quoted-printable soft
 * breaks, encoded photo data and long folded lines, then hands each complete property line to
 * AnalysisStr. Names, nickname, note, birthday and organisation go straight onto the contact.
 * Phone, e-mail, URL, address, relation, IM and date entries, and grouped item lines, are
 * collected in per-card instance state. At END:VCARD the grouped items are paired with their
 * labels, then every collected entry is copied onto the contact.
 */
using System.Collections.Generic;
using System;
using System.IO;

using System.Linq;

using System.Text.RegularExpressions;
using System.Diagnostics;
using System.Drawing;

using Service.Export.Model;
using Mozilla.CharDet;
using System.Text;

namespace Service.Export.ExportService.Android.DataAnalysis
{
    /// <summary>
    /// Per-card state lives in instance fields that are reset at BEGIN:VCARD and read at END:VCARD,
    /// so calls on one instance must not overlap.
    /// </summary>
    public class AnalysisVCF
    {
        /// <summary>
        /// Prefix patterns per content type, built once by InitVcfDic; MatchDic and
        /// AnalysisGoogleData search each list in order and take the first hit.
        /// </summary>
        private Dictionary<ContactContentType, List<DetailModel>> _vcfDic;

        /// <summary>
        /// Entries recorded for the card being parsed, keyed by content type. Created at the first
        /// BEGIN:VCARD, cleared at each later one and copied onto the contact by
        /// AnalysisContentDic.
        /// </summary>
        private Dictionary<ContactContentType, VcfContentModel> _contentDic;
        /// <summary>
        /// Grouped item lines of the current card, held until END:VCARD so a value can be paired
        /// with its label line in whatever order the two appear.
        /// </summary>
        private List<GoogleDataModel> _googleDataList;

        /// <summary>
        /// Matches one =XX escape; group 2 holds the two hex digits passed to HexToByte.
        /// </summary>
        private const string QpSinglePattern = "(\\=([0-9A-F][0-9A-F]))";
        /// <summary>
        /// Matches a whole run of =XX escapes, each optionally followed by a soft-break '=' and
        /// whitespace, so the run can be turned into bytes and decoded in one piece.
        /// </summary>
        private const string QpMutiplePattern = "((\\=[0-9A-F][0-9A-F])+=?\\s*)+";

        /// <summary>
        /// Only the pattern tables are built here; per-card state is created at the first
        /// BEGIN:VCARD.
        /// </summary>
        public AnalysisVCF()
        {
            InitVcfDic();
        }

        #region public

        /// <summary>
        /// Parses each existing path whose name ends in .vcf, in any letter case, and concatenates
        /// the contacts in path order. A null list gives an empty result, and other paths are
        /// skipped without notice.
        /// </summary>
        public List<EContactModel> AnalysisFiles(List<string> paths)
        {
            List<EContactModel> result = new List<EContactModel>();
            if (paths != null)
                foreach (string path in paths)
                    if (File.Exists(path) && path.ToLower().Trim().EndsWith(".vcf"))
                        result.AddRange(AnalysisFile(path));

            return result;
        }

        /// <summary>
        /// Returns an empty list unless the file exists and ends in .vcf. The line index is shared
        /// with the joining loops below, so continuation lines they consume are not parsed again.
        /// </summary>
        public List<EContactModel> AnalysisFile(string filePath)
        {
            List<EContactModel> result = new List<EContactModel>();
            if (File.Exists(filePath) && filePath.ToLower().Trim().EndsWith(".vcf"))
            {
                try
                {
                    var encoding = DetectFileEncoding(filePath);
                    var vcfLines = File.ReadAllLines(filePath, encoding);
                    if (vcfLines != null)
                    {
                        EContactModel contact = null;
                        string str = "";

                        // Each joining loop leaves i on the last line it consumed, and this loop's
                        // i++ then moves to the first unread line.
                        for (int i = 0; i < vcfLines.Length; i++)
                        {
                            str = vcfLines[i];
                            if (!string.IsNullOrEmpty(str))
                            {
                                #region Begin And End VCard

                                // Starts a card: clears the entries left from the previous card
                                // and creates the contact that the following lines fill.
                                if (str.ToUpper().Trim() == "BEGIN:VCARD")
                                {
                                    CreateDicAndList();
                                    contact = new EContactModel();
                                    continue;
                                }
                                // Ends a card. Grouped items must be resolved first, because
                                // AnalysisGoogleData records into the same dictionary that
                                // AnalysisContentDic then copies onto the contact.
                                if (str.ToUpper().Trim() == "END:VCARD")
                                {
                                    AnalysisGoogleData(contact);
                                    AnalysisContentDic(contact);

                                    result.Add(contact);
                                    continue;
                                }

                                #endregion

                                #region ENCODING=QUOTED-PRINTABLE

                                // A quoted-printable value ending in '=' continues on the next
                                // line. Following lines are appended, skipping empty ones, until
                                // one does not end in '='. The joined text keeps the '=' marks for
                                // DecodeStr to remove, e.g. '…:=41=' followed by '=42' becomes
                                // '…:=41==42'.
                                if (str.ToUpper().Contains("ENCODING=QUOTED-PRINTABLE"))
                                {
                                    var qpStr = new StringBuilder(256);
                                    qpStr.Append(str);
                                    if (str.Last() == '=')
                                        while (i + 1 < vcfLines.Length)
                                        {
                                            i++;
                                            var s = vcfLines[i];
                                            if (string.IsNullOrEmpty(s) == false)
                                            {
                                                qpStr.Append(s);
                                                if (s.Last() != '=')
                                                    break;
                                            }
                                        }
                                    AnalysisStr(contact, qpStr.ToString());
                                    continue;
                                }

                                #endregion

                                #region Photo

                                // PHOTO lines without an ENCODING= parameter are passed over
                                // without being parsed.
                                if (str.ToUpper().Trim().StartsWith("PHOTO"))
                                {
                                    if (str.ToUpper().Contains("ENCODING="))
                                    {
                                        var photoStr = new StringBuilder(20480);
                                        photoStr.Append(str);
                                        // Gathers following lines until the next property line.
                                        // Lines with no colon, or with one at position 0, count as
                                        // photo data. Empty lines are consumed but not appended.
                                        for (; i + 1 < vcfLines.Length; i++)
                                        {
                                            var next = vcfLines[i + 1];
                                            if (string.IsNullOrEmpty(next) == false)
                                            {
                                                var index = next.IndexOf(':');
                                                // A first colon after position 0 and not preceded by
                                                // a backslash marks a new property; breaking here
                                                // leaves i on the last data line taken.
                                                if (index > 0 && next.Substring(index - 1, 1) != "\\")
                                                    break;
                                                photoStr.Append(next);
                                            }

                                        }
                                        // The joined text still contains the property name and
                                        // parameters; AnalysisPhotoStr keeps only what follows the
                                        // first ':'.
                                        AnalysisPhotoStr(contact, photoStr.ToString());
                                        continue;
                                    }
                                    continue;
                                }

                                #endregion

                                #region str.Length>=74

                                // Lines of 74 characters or more are treated as possibly folded
                                // and joined with their continuation lines. Continuation lines are
                                // appended exactly as they stand.
                                if (str.Length >= 74)
                                {
                                    var sb = new StringBuilder(1024);
                                    sb.Append(str);
                                    for (; i + 1 < vcfLines.Length; i++)
                                    {
                                        var next = vcfLines[i + 1];
                                        if (string.IsNullOrEmpty(next) == false)
                                        {
                                            var index = next.IndexOf(':');
                                            // Same new-property test as for photo data; i stays on
                                            // the last line joined.
                                            if (index > 0 && next.Substring(index - 1, 1) != "\\")
                                                break;
                                            sb.Append(next);
                                        }
                                    }
                                    AnalysisStr(contact, sb.ToString());
                                    continue;
                                }

                                #endregion

                                // Lines shorter than 74 characters that are neither
                                // quoted-printable nor photo lines are parsed on their own.
                                AnalysisStr(contact, str);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Any exception abandons the rest of the file. Contacts completed before it
                    // are still returned because result is declared outside the try, while the
                    // card in progress is lost.
                    Trace.TraceWarning("analysis vcf exception: " + e.Message);
                }
            }

            return result;
        }

        /// <summary>
        /// Guesses the file's encoding with the Mozilla universal charset detector. Returns null if
        /// reading or detection throws, Encoding.Default when no charset is named, otherwise the
        /// Encoding for the detected name. Encoding.GetEncoding throws for a name it does not know,
        /// and that exception reaches the caller.
        /// </summary>
        public static Encoding DetectFileEncoding(string inputFilename, Encoding defaultIfNotDetected = null)
        {
            // The share flags let the file be read while other handles still have it open for
            // writing or deletion.
            using (var fileStream = new FileStream(inputFilename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            {
                var reader = new UniversalDetector();

                // The buffer is as large as the whole file, so the detector gets all of it in one
                // HandleData call before DataEnd.
                byte[] buffer = new byte[fileStream.Length];
                try
                {
                    fileStream.Read(buffer, 0, buffer.Length);//读进缓冲区
                    reader.HandleData(buffer);
                    reader.DataEnd();
                }
                catch (Exception)
                {
                    return null;
                }

                var charset = reader.DetectedCharsetName;
                if (string.IsNullOrEmpty(charset))
                    return Encoding.Default;

                return Encoding.GetEncoding(charset);
            }
        }

        /// <summary>
        /// Parses one complete property line of the form NAME;PARAMS:value into the contact or the
        /// per-card collections. Nothing happens for a null contact or line, or when the first ':'
        /// is missing or at position 0. Tests run in a fixed order and most of them return, so the
        /// first matching name wins.
        /// </summary>
        private void AnalysisStr(EContactModel contactData, string str)
        {

            if (contactData == null || str == null)
                return;
            int index = str.IndexOf(':');
            if (index <= 0)
                return;

            // The name with its parameters, uppercased, e.g. 'TEL;TYPE=CELL'. Every prefix and
            // substring test below runs against this text, while the value keeps its case.
            string typeStr = str.Substring(0, index).ToUpper().Trim();
            string valueStr = "";
            // Escaped characters are unescaped here. Every remaining ";" becomes a space except in
            // N and ORG values, which the Split(';') calls below divide into their parts.
            if (index < str.Length - 1)
            {
                // Example: 'Smith\;Jones' becomes 'Smith  Jones' with two spaces, so an escaped
                // semicolon can no longer split N or ORG parts. Unescaping runs before
                // quoted-printable decoding, so it acts on the still-encoded text.
                valueStr = str.Substring(index + 1).Replace("\\\\", "  ").Replace("\\r", "\r").Replace("\\n", "\n")
                    .Replace("\\:", ":").Replace("\\;", "  ");
                if (!(typeStr.Equals("N") || typeStr.StartsWith("N;") || typeStr.StartsWith("ORG")))
                    valueStr = valueStr.Replace(";", " ");
            }

            #region ENCODING=QUOTED-PRINTABLE

            // The charset comes from a CHARSET= parameter, e.g. 'CHARSET=UTF-8' gives
            // Encoding.GetEncoding("UTF-8"). Without one the value stays in its =XX form. An
            // unknown charset name throws, is logged, and also leaves the value undecoded.
            if (typeStr.Contains("ENCODING=QUOTED-PRINTABLE"))
            {
                try
                {
                    System.Text.Encoding encoding = null;
                    var strTypes = typeStr.Split(';');
                    foreach (string s in strTypes)
                        if (s.Contains("CHARSET="))
                        {
                            string[] sStrs = s.Split('=');
                            if (sStrs.Length == 2)
                            {
                                encoding = System.Text.Encoding.GetEncoding(sStrs[1]);
                                break;
                            }
                        }
                    if (encoding != null)
                        valueStr = DecodeStr(valueStr, encoding);
                }
                catch (Exception e)
                {
                    Trace.TraceWarning("GetEncoding From TypeStr Exception." + e.ToString());
                }
            }

            #endregion

            #region N

            // N is matched exactly or with parameters, so NICKNAME and NOTE do not land here.
            // 'N:Doe;John;Q;;' sets LastName 'Doe', FirstName 'John' and MiddleName 'Q', and
            // ignores prefix and suffix. A value with fewer parts leaves the later names
            // unchanged.
            if (typeStr.Equals("N") || typeStr.StartsWith("N;"))
            {
                string[] nStrs = valueStr.Split(';');
                for (int i = 0; i < nStrs.Length; i++)
                {
                    switch (i)
                    {
                        case 0:
                            contactData.LastName = nStrs[i];
                            break;
                        case 1:
                            contactData.FirstName = nStrs[i];
                            break;
                        case 2:
                            contactData.MiddleName = nStrs[i];
                            break;
                        case 3:
                            //名字前缀
                            break;
                        case 4:
                            //名字后缀
                            break;
                    }
                }
                return;
            }

            #endregion

            #region NICKNAME

            // Checked after N, so only names starting with NICKNAME reach this branch.
            if (typeStr.StartsWith("NICKNAME"))
            {
                contactData.NickName = valueStr;
                return;
            }

            #endregion

            #region NOTE

            if (typeStr.StartsWith("NOTE"))
            {
                contactData.Note = valueStr;
                return;
            }

            #endregion

            #region BDAY

            if (typeStr.StartsWith("BDAY"))
            {
                // Null is stored when the value is empty or neither parser in ConvertStrToDateTime
                // accepts it.
                contactData.Birthday = ConvertStrToDateTime(valueStr);
                return;
            }

            #endregion

            #region ORG

            // ORG and TITLE do not return, but no later test can match a name starting with ORG or
            // TITLE. 'ORG:Acme;Sales' sets CompanyName 'Acme' and CompanyDepartment 'Sales'.
            if (typeStr.StartsWith("ORG"))
            {
                string[] orgStrs = valueStr.Split(';');
                for (int i = 0; i < orgStrs.Length; i++)
                {
                    switch (i)
                    {
                        case 0:
                            contactData.CompanyName = orgStrs[i];
                            break;
                        case 1:
                            contactData.CompanyDepartment = orgStrs[i];
                            break;
                    }
                }
            }

            #endregion

            #region TITLE

            if (typeStr.StartsWith("TITLE"))
            {
                contactData.CompanyPosition = valueStr;
            }

            #endregion

            #region ITEM

            if (typeStr.StartsWith("ITEM"))
            {
                //记录下来否则判断，后面匹配

                GoogleDataModel model = new GoogleDataModel(typeStr, valueStr);

                if (model.IsEable && _googleDataList != null)
                    _googleDataList.Add(model);
                return;
            }

            #endregion

            #region TEL

            // TEL, EMAIL, URL and ADR names get their detail type from MatchDic's pattern tables,
            // or from their first parameter when no pattern matches.
            if (typeStr.StartsWith("TEL"))
            {
                MatchDic(ContactContentType.Phone, typeStr, valueStr);
                return;
            }

            #endregion

            #region EMAIL

            if (typeStr.StartsWith("EMAIL"))
            {
                MatchDic(ContactContentType.Email, typeStr, valueStr);
                return;
            }

            #endregion

            #region URL

            if (typeStr.StartsWith("URL"))
            {
                MatchDic(ContactContentType.Url, typeStr, valueStr);
                return;
            }

            #endregion

            #region ADR

            if (typeStr.StartsWith("ADR"))
            {
                MatchDic(ContactContentType.Address, typeStr, valueStr);
                return;
            }

            #endregion

            #region X-

            // Extension names are told apart by substrings, tested in this order with the first
            // hit winning. An X- name matching none of them is ignored.
            if (typeStr.StartsWith("X-"))
            {

                #region X-ABRELATEDNAMES

                if (typeStr.Contains("-SPOUSE"))
                {
                    // Relation types come from the matched substring, since the Relation pattern
                    // list is empty.
                    RecordOneData(ContactContentType.Relation, ContactDetailType.Spouse.ToString(), valueStr);
                    return;
                }
                if (typeStr.Contains("-MANAGER"))
                {
                    RecordOneData(ContactContentType.Relation, ContactDetailType.Manager.ToString(), valueStr);
                    return;
                }
                if (typeStr.Contains("-CHILD") || typeStr.Contains("-CHILDREN"))
                {
                    RecordOneData(ContactContentType.Relation, ContactDetailType.Child.ToString(), valueStr);
                    return;
                }

                #endregion

                #region X-ABDATE

                // -ABDATE is tested before -ANNIVERSARY, so a name containing both is recorded
                // with type Other.
                if (typeStr.Contains("-ABDATE"))
                {
                    RecordOneData(ContactContentType.Anniversary, ContactDetailType.Other.ToString(), valueStr);
                    return;
                }
                if (typeStr.Contains("-ANNIVERSARY"))
                {
                    RecordOneData(ContactContentType.Anniversary, ContactDetailType.Anniversary.ToString(), valueStr);
                    return;
                }

                #endregion

                #region X-IMADDRESS

                if (typeStr.Contains("-IMADDRESS"))
                {
                    RecordOneData(ContactContentType.IM, ContactDetailType.Other.ToString(), valueStr);
                    return;
                }

                #endregion

                #region X-TEL

                // Takes the first parameter after the name that does not contain 'voice',
                // lowercased and without a 'type=' prefix.
                // 'X-CUSTOM-TEL;TYPE=VOICE;TYPE=ASSISTANT' skips 'type=voice' and records type
                // 'assistant'. With no such parameter the type is empty.
                if (typeStr.Contains("-TEL"))
                {
                    string[] xStrs = typeStr.Split(';');
                    typeStr = "";
                    if (xStrs.Length >= 2)
                    {
                        for (int i = 1; i < xStrs.Length; i++)
                        {
                            var curStr = xStrs[i].ToLower();
                            if (!curStr.Contains("voice"))
                            {
                                if (curStr.StartsWith("type="))
                                    typeStr = curStr.Substring(5, curStr.Length - 5);
                                else
                                    typeStr = curStr;
                                break;
                            }
                        }
                    }
                    RecordOneData(ContactContentType.Phone, typeStr, valueStr);
                    return;
                }

                #endregion

            }

            #endregion
        }

        /// <summary>
        /// Tries Convert.ToDateTime with the current culture first, then the custom parser below.
        /// Null or empty input gives null.
        /// </summary>
        public DateTime? ConvertStrToDateTime(string str)
        {
            DateTime? result = null;
            if (!string.IsNullOrEmpty(str))
                try
                {
                    result = Convert.ToDateTime(str);
                }
                catch (Exception)
                {
                    result = AnalysisStr(str);
                }
            return result;
        }

        #endregion

        #region private

        /// <summary>
        /// An 8-digit string is read as yyyyMMdd, so '19800315' gives 15 March 1980. Other text is
        /// split on '-', or on '/' when there is no '-'. The first number from 1 to 12 becomes the
        /// month and the next number from 1 to 31 the day; non-numeric parts are skipped. No split
        /// part sets the year, so it is the current UTC year. '--03-15' splits into '', '', '03',
        /// '15' and gives 15 March of this year.
        /// </summary>
        private DateTime? AnalysisStr(string str)
        {
            DateTime? result = null;

            int year = 0, month = 0, day = 0;
            try
            {
                long l;
                if (str.Length == 8 && long.TryParse(str, out l))
                {
                    year = Convert.ToInt32(str.Substring(0, 4));
                    month = Convert.ToInt32(str.Substring(4, 2));
                    day = Convert.ToInt32(str.Substring(6, 2));
                }
                else if (str.Contains("-") || str.Contains("/"))
                {
                    string[] ds = null;
                    if (str.Contains("-"))
                        ds = str.Split('-');
                    else if (str.Contains("/"))
                        ds = str.Split('/');
                    if (ds != null && ds.Length > 0)
                        for (int i = 0; i < ds.Length; i++)
                            try
                            {
                                int v = Convert.ToInt32(ds[i]);
                                if (month == 0)
                                {
                                    if (1 <= v && v <= 12)
                                    {
                                        month = v;
                                    }
                                }
                                else if (day == 0)
                                {
                                    if (1 <= v && v <= 31)
                                    {
                                        day = v;
                                    }
                                }
                            }
                            catch (Exception)
                            {
                            }
                }
                // Both month and day must be found. An impossible date such as day 31 in month 2
                // makes the constructor throw, and the result is null.
                if (month != 0 && day != 0)
                {
                    if (year == 0)
                    {
                        year = DateTime.UtcNow.Year;
                    }
                    result = new DateTime(year, month, day);
                }
            }
            catch (Exception)
            {
                result = null;
            }

            return result;
        }

        /// <summary>
        /// Treats everything after the first ':' as base64 and stores it scaled to fit 800x800.
        /// Whitespace left by joined lines is ignored by Convert.FromBase64String. Invalid base64
        /// is swallowed and leaves Head unchanged. Bytes that are not an image make ResizeImage
        /// return null, which is stored.
        /// </summary>
        private void AnalysisPhotoStr(EContactModel contactData, string str)
        {
            if (contactData == null || str == null)
                return;
            int index = str.IndexOf(':');
            if (index <= 0 || index >= str.Length - 1)
                return;
            string valueStr = str.Substring(index + 1);

            try
            {
                contactData.Head = ResizeImage(Convert.FromBase64String(valueStr), new Size(800, 800));
            }
            catch
            {
            }
        }

        /// <summary>
        /// Pairs the finished card's grouped item lines by their group key. Only groups of exactly
        /// two lines, one label and one value, are used, and the label's text becomes the detail
        /// type. 'ITEM1.TEL' with value '12345' and 'ITEM1.X-ABLABEL' with value
        /// '_$!&lt;Mobile&gt;!$_' record a phone entry typed 'Mobile' after RecordOneData strips
        /// the wrapper.
        /// </summary>
        private void AnalysisGoogleData(EContactModel contactData)
        {
            if (_googleDataList != null && _googleDataList.Count > 0)
            {
                var groups = from p in _googleDataList
                             group p by p.KeyStr into g
                             select g;
                foreach (var groupModels in groups)
                {
                    if (groupModels.Count() == 2)
                    {
                        GoogleDataModel valueModel = groupModels.FirstOrDefault(p => p.IsLabel == false);

                        GoogleDataModel labelModel = groupModels.FirstOrDefault(p => p.IsLabel == true);

                        if (valueModel != null && labelModel != null)
                        {
                            // TEL, URL, ADR and the X- names must match exactly, while EMAIL is a
                            // prefix test. A value name with parameters, such as
                            // 'EMAIL;TYPE=INTERNET', therefore still counts as e-mail.
                            if (valueModel.TypeStr == ("TEL"))
                            {
                                RecordOneData(ContactContentType.Phone, labelModel.ValueStr, valueModel.ValueStr);
                            }
                            else if (valueModel.TypeStr.StartsWith("EMAIL"))
                            {
                                RecordOneData(ContactContentType.Email, labelModel.ValueStr, valueModel.ValueStr);
                            }
                            else if (valueModel.TypeStr == ("URL"))
                            {
                                RecordOneData(ContactContentType.Url, labelModel.ValueStr, valueModel.ValueStr);
                            }
                            else if (valueModel.TypeStr == ("ADR"))
                            {
                                RecordOneData(ContactContentType.Address, labelModel.ValueStr, valueModel.ValueStr);
                            }
                            else if (valueModel.TypeStr == ("X-ABRELATEDNAMES"))
                            {
                                RecordOneData(ContactContentType.Relation, labelModel.ValueStr, valueModel.ValueStr);
                            }
                            else if (valueModel.TypeStr == ("X-ABDATE"))
                            {
                                RecordOneData(ContactContentType.Anniversary, labelModel.ValueStr, valueModel.ValueStr);
                            }
                            else if (valueModel.TypeStr == ("X-IMADDRESS"))
                            {
                                RecordOneData(ContactContentType.IM, labelModel.ValueStr, valueModel.ValueStr);
                            }
                            else if (valueModel.TypeStr == ("ORG"))
                            {
                                // These set the contact directly at END:VCARD, so they overwrite
                                // any ORG or TITLE value parsed earlier from an ungrouped line.
                                string[] orgStrs = valueModel.ValueStr.Split(';');
                                for (int i = 0; i < orgStrs.Length; i++)
                                {
                                    switch (i)
                                    {
                                        case 0:
                                            contactData.CompanyName = orgStrs[i];
                                            break;
                                        case 1:
                                            contactData.CompanyDepartment = orgStrs[i];
                                            break;
                                    }
                                }
                            }
                            else if (valueModel.TypeStr == ("TITLE"))
                            {
                                contactData.CompanyPosition = valueModel.ValueStr;
                            }
                            else if (_vcfDic != null && _vcfDic.ContainsKey(ContactContentType.IM) && _vcfDic[ContactContentType.IM] != null)
                            {
                                DetailModel detail = _vcfDic[ContactContentType.IM].Find(p => valueModel.TypeStr.StartsWith(p.TypeStr.ToUpper()));
                                if (detail != null)
                                {
                                    RecordOneData(ContactContentType.IM, detail.TypeEnum.ToString(), valueModel.ValueStr);
                                }

                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies each content type's recorded type/value pairs onto the contact as KeyValue items,
        /// in recording order. Content types whose lists are empty or of unequal length are
        /// skipped. Only Phone, Url, Email, Relation, IM and Address have a destination, so
        /// Anniversary entries stay in the dictionary.
        /// </summary>
        private void AnalysisContentDic(EContactModel contactData)
        {
            if (_contentDic == null) return;

            foreach (KeyValuePair<ContactContentType, VcfContentModel> keyValuePair in _contentDic)
            {
                if (!keyValuePair.Value.IsEable) continue;
                for (int i = 0; i < keyValuePair.Value.TypeList.Count; i++)
                {
                    switch (keyValuePair.Key)
                    {
                        case ContactContentType.Phone:
                            contactData.PhoneNumber.Add(
                                new KeyValue()
                                {
                                    Key = keyValuePair.Value.TypeList[i],
                                    Value = keyValuePair.Value.ValueList[i]
                                });
                            break;
                        case ContactContentType.Url:
                            contactData.Website.Add(
                                 new KeyValue()
                                 {
                                     Key = keyValuePair.Value.TypeList[i],
                                     Value = keyValuePair.Value.ValueList[i]
                                 });
                            break;
                        case ContactContentType.Email:
                            contactData.Email.Add(
                                 new KeyValue()
                                 {
                                     Key = keyValuePair.Value.TypeList[i],
                                     Value = keyValuePair.Value.ValueList[i]
                                 });
                            break;
                        case ContactContentType.Relation:
                            contactData.RelatedPerson.Add(
                                 new KeyValue()
                                 {
                                     Key = keyValuePair.Value.TypeList[i],
                                     Value = keyValuePair.Value.ValueList[i]
                                 });
                            break;
                        case ContactContentType.IM:
                            contactData.InstantMessaging.Add(
                                 new KeyValue()
                                 {
                                     Key = keyValuePair.Value.TypeList[i],
                                     Value = keyValuePair.Value.ValueList[i]
                                 });
                            break;
                        case ContactContentType.Address:
                            contactData.FullAddresses.Add(
                                 new KeyValue()
                                 {
                                     Key = keyValuePair.Value.TypeList[i],
                                     Value = keyValuePair.Value.ValueList[i]
                                 });
                            break;
                    }
                }
            }
        }

        /// <summary>
        ///     判断字符类型并记录
        /// </summary>
        /// <param name="contentType"></param>
        /// <param name="compareStr"></param>
        /// <param name="valueStr"></param>
        private void MatchDic(ContactContentType contentType, string compareStr, string valueStr)
        {
            // The first pattern, in list order, that is a prefix of the uppercased name wins, so
            // an earlier shorter pattern takes precedence over a longer one later in the list.
            // 'TEL;CELL;VOICE' passes the HOME, WORK and plain VOICE patterns, matches
            // 'TEL;CELL;VOICE' and gives Mobile.
            if (_vcfDic != null && _vcfDic.ContainsKey(contentType) && _vcfDic[contentType] != null)
            {
                DetailModel detail = _vcfDic[contentType].Find(p => compareStr.ToUpper().StartsWith(p.TypeStr.ToUpper()));
                if (detail != null)
                {
                    compareStr = detail.TypeEnum.ToString();
                }
                else
                {
                    // Without a pattern match, the type is the second ';' segment, lowercased and
                    // without any 'type=' prefix. 'TEL;TYPE=ASSISTANT' gives 'assistant', and a
                    // name without parameters gives an empty type.
                    var s = compareStr.Split(';');

                    compareStr = "";
                    if (s.Length >= 2)
                    {
                        var ttsss = s[1].ToLower();
                        if (ttsss.StartsWith("type="))
                            compareStr = ttsss.Substring(5, ttsss.Length - 5);
                        else
                            compareStr = ttsss;
                    }
                }
                RecordOneData(contentType, compareStr, valueStr);
            }
        }


        #region image

        // desireSize 期望的图片大小
        public byte[] ResizeImage(byte[] imgByte, Size desireSize)
        {
            // Returns the input bytes unchanged when the image already fits. Otherwise it returns
            // a JPEG scaled by the smaller of the two ratios, which keeps the aspect ratio. A
            // zero-sized image or any failure gives null.
            byte[] result = null;

            try
            {
                using (var memStream = new MemoryStream(imgByte))
                {
                    Image image = Image.FromStream(memStream);
                    int w = image.Width;
                    int h = image.Height;
                    if (w == 0 || h == 0)
                        result = null;
                    else if (w <= desireSize.Width && h <= desireSize.Height)
                        result = imgByte;
                    else
                    {
                        // desireSize.Width/w 和 desireSize.Height/h 的较小值
                        double ratio = Math.Min((double)desireSize.Width / w, (double)desireSize.Height / h);
                        // Example: 1600x1200 into 800x800 gives min(0.5, 0.667) = 0.5 and an
                        // 800x600 result; the int casts drop fractional pixels.
                        int irDesireWidth = (int)(w * ratio), irDesireHeight = (int)(h * ratio);

                        Bitmap ret = new Bitmap(irDesireWidth, irDesireHeight);
                        Graphics graphics = Graphics.FromImage(ret);
                        graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                        graphics.DrawImage(image, 0, 0, irDesireWidth, irDesireHeight);
                        graphics.Dispose();

                        using (var dataStream = new MemoryStream())
                        {
                            // Whatever the input format was, the scaled image is re-encoded as
                            // JPEG, then the stream is copied into an array of exactly its length.
                            ret.Save(dataStream, System.Drawing.Imaging.ImageFormat.Jpeg);
                            result = new byte[dataStream.Length];
                            dataStream.Seek(0, System.IO.SeekOrigin.Begin);
                            dataStream.Read(result, 0, Convert.ToInt32(dataStream.Length));
                        }
                    }
                }
            }
            catch (Exception)
            {
                result = null;
            }

            return result;
        }


        #endregion

        #region ENCODING=QUOTED-PRINTABLE

        /// <summary>
        /// Each run of =XX escapes is decoded as one byte sequence in the given encoding, so a
        /// character spread over several bytes is rebuilt whole. Then '=' followed by whitespace is
        /// deleted. '=41==42', a soft break joined by AnalysisFile, is one run; its single escapes
        /// give bytes 0x41 and 0x42, and the result is 'AB'. Null or empty input, or an exception
        /// in the main replacement, gives an empty string.
        /// </summary>
        public string DecodeStr(string contents, System.Text.Encoding encoding)
        {
            string result = "";
            if (!string.IsNullOrEmpty(contents))
                try
                {

                    result = Regex.Replace(contents,
                            QpMutiplePattern,
                           (m) =>
                           {
                               List<byte> bytes = new List<byte>();
                               foreach (Match c in Regex.Matches(m.Value, QpSinglePattern,
                                              RegexOptions.Compiled | RegexOptions.IgnoreCase))
                               {
                                   bytes.Add((byte)HexToByte(c.Groups[2].Value.Trim()));
                               }
                               return encoding.GetString(bytes.ToArray());
                           },
                           RegexOptions.Compiled | RegexOptions.IgnoreCase);
                    //去除= 后面紧跟的空白占位
                    result = Regex.Replace(result, @"=\s+", "");
                }
                catch (Exception)
                {
                }

            return result;
        }

        /// <summary>
        /// Reads uppercase hex digits only, so '4F' gives 4*16+15 = 79. Any other character makes
        /// the whole result 0.
        /// </summary>
        private static int HexToByte(string hex)
        {
            int returnByte = 0;
            string selectStr = "0123456789ABCDEF";
            for (int i = 0; i < hex.Length; i++)
            {
                if (selectStr.IndexOf(hex[i]) != -1)
                {
                    returnByte = returnByte * 16 + selectStr.IndexOf(hex[i]); ;
                }
                else
                {
                    return 0;
                }
            }
            return returnByte;
        }

        #endregion

        #region basic function

        /// <summary>
        /// Builds the prefix tables that MatchDic and AnalysisGoogleData search, each compared
        /// against the uppercased property name in list order. Relation and Anniversary get empty
        /// lists, so those types are recorded only through the X- substring tests and grouped
        /// items.
        /// </summary>
        private void InitVcfDic()
        {
            _vcfDic = new Dictionary<ContactContentType, List<DetailModel>>();

            #region Phone

            List<DetailModel> models = new List<DetailModel>
            {
                new DetailModel(@"TEL;HOME;VOICE", ContactDetailType.Home),
                new DetailModel(@"TEL;WORK;VOICE", ContactDetailType.Work),
                new DetailModel(@"TEL;VOICE", ContactDetailType.Other),
                new DetailModel(@"TEL;CELL;VOICE", ContactDetailType.Mobile),
                new DetailModel(@"TEL;PREF", ContactDetailType.Main),
                new DetailModel(@"TEL;HOME;FAX", ContactDetailType.HomeFax),
                new DetailModel(@"TEL;WORK;FAX", ContactDetailType.WorkFax),
                new DetailModel(@"TEL;PAGER;VOICE", ContactDetailType.Pager),
                new DetailModel(@"TEL;TYPE=HOME", ContactDetailType.Home),
                new DetailModel(@"TEL;TYPE=WORK", ContactDetailType.Work),
                new DetailModel(@"TEL:", ContactDetailType.Other),
                new DetailModel(@"TEL;TYPE=CELL", ContactDetailType.Mobile),
                new DetailModel(@"TEL;TYPE=MAIN", ContactDetailType.Main),
                new DetailModel(@"TEL;TYPE=HOME;TYPE=FAX", ContactDetailType.HomeFax),
                new DetailModel(@"TEL;TYPE=WORK;TYPE=FAX", ContactDetailType.WorkFax),
                new DetailModel(@"TEL;TYPE=PAGER", ContactDetailType.Pager)
            };

            _vcfDic.Add(ContactContentType.Phone, models);

            #endregion

            #region Email

            List<DetailModel> emailModels = new List<DetailModel>
                                                {
                                                    new DetailModel(@"EMAIL;TYPE=INTERNET;TYPE=HOME",ContactDetailType.Home),
                                                    new DetailModel(@"EMAIL;TYPE=INTERNET;TYPE=WORK",ContactDetailType.Work),
                                                    new DetailModel(@"EMAIL;TYPE=INTERNET",ContactDetailType.Other),
                                                    new DetailModel(@"EMAIL;PREF;INTERNET",ContactDetailType.Other),
                                                    new DetailModel(@"EMAIL;INTERNET",ContactDetailType.Other),
                                                    new DetailModel(@"EMAIL;TLX",ContactDetailType.Other)
                                                };

            _vcfDic.Add(ContactContentType.Email, emailModels);

            #endregion

            #region Url

            List<DetailModel> urlModels = new List<DetailModel>
            {
                new DetailModel(@"URL;HOME",ContactDetailType.Home),
                new DetailModel(@"URL;WORK",ContactDetailType.Work),
                new DetailModel(@"URL;OTHER",ContactDetailType.Other),
                new DetailModel(@"URL;TYPE=HOME",ContactDetailType.Home),
                new DetailModel(@"URL;TYPE=WORK",ContactDetailType.Work),
                new DetailModel(@"URL;OTHER",ContactDetailType.Other)
            };

            _vcfDic.Add(ContactContentType.Url, urlModels);

            #endregion

            #region Address

            List<DetailModel> addressModels = new List<DetailModel>
            {
                new DetailModel(@"ADR;TYPE=HOME",ContactDetailType.Home),
                new DetailModel(@"ADR;TYPE=WORK",ContactDetailType.Work),
                new DetailModel(@"ADR:",ContactDetailType.Other),
                new DetailModel(@"ADR;HOME",ContactDetailType.Home),
                new DetailModel(@"ADR;WORK",ContactDetailType.Work)
            };

            _vcfDic.Add(ContactContentType.Address, addressModels);

            #endregion

            #region Relation

            List<DetailModel> relationModels = new List<DetailModel>();

            _vcfDic.Add(ContactContentType.Relation, relationModels);

            #endregion

            #region IM

            List<DetailModel> iMModels = new List<DetailModel>
            {
                new DetailModel("X-GTALK",ContactDetailType.GoogleTalk),
                new DetailModel("X-AIM",ContactDetailType.AIM),
                new DetailModel("X-YAHOO",ContactDetailType.Yahoo),
                new DetailModel("X-SKYPE",ContactDetailType.Skype),
                new DetailModel("X-QQ",ContactDetailType.QQ),
                new DetailModel("X-MSN",ContactDetailType.MSN),
                new DetailModel("X-ICQ",ContactDetailType.ICQ),
                new DetailModel("X-JABBER",ContactDetailType.Jabber)
            };

            _vcfDic.Add(ContactContentType.IM, iMModels);

            #endregion

            #region Anniversary

            List<DetailModel> anniversaryModels = new List<DetailModel>();

            _vcfDic.Add(ContactContentType.Anniversary, anniversaryModels);

            #endregion
        }

        /// <summary>
        /// Called at each BEGIN:VCARD. The first call creates an entry pair for each of the seven
        /// content types. Later calls clear the same lists in place, so nothing carries over from
        /// the previous card. Before the first call _contentDic is null, and RecordOneData records
        /// nothing.
        /// </summary>
        private void CreateDicAndList()
        {
            if (_contentDic == null)
                _contentDic = new Dictionary<ContactContentType, VcfContentModel>
                {
                    { ContactContentType.Address, new VcfContentModel() },
                    { ContactContentType.Anniversary, new VcfContentModel() },
                    { ContactContentType.Email, new VcfContentModel() },
                    { ContactContentType.IM, new VcfContentModel() },
                    { ContactContentType.Phone, new VcfContentModel() },
                    { ContactContentType.Relation, new VcfContentModel() },
                    { ContactContentType.Url, new VcfContentModel() }
                };
            else
                foreach (KeyValuePair<ContactContentType, VcfContentModel> pair in _contentDic)
                {
                    pair.Value.TypeList.Clear();
                    pair.Value.ValueList.Clear();
                }
            if (_googleDataList == null)
                _googleDataList = new List<GoogleDataModel>();
            else
                _googleDataList.Clear();
        }

        /// <summary>
        /// Appends one type/value pair to the current card's entries; content types missing from
        /// _contentDic are ignored. A type wrapped as _$!&lt;…&gt;!$_ is unwrapped:
        /// '_$!&lt;Work&gt;!$_' has 12 characters and Substring(4, 4) gives 'Work'. Both lists grow
        /// together, so index i pairs them.
        /// </summary>
        private void RecordOneData(ContactContentType contentType, string typeStr, string valueStr)
        {
            if (_contentDic != null && _contentDic.ContainsKey(contentType))
            {
                if (typeStr.StartsWith("_$!<") && typeStr.EndsWith(">!$_"))
                    typeStr = typeStr.Substring(4, typeStr.Length - 8);
                _contentDic[contentType].TypeList.Add(typeStr);
                _contentDic[contentType].ValueList.Add(valueStr);
            }
        }

        #endregion

        #endregion

        #region Model

        /// <summary>
        /// Parallel lists in which TypeList[i] is the detail type of ValueList[i].
        /// </summary>
        private class VcfContentModel
        {
            public List<string> TypeList { get; set; } = new List<string>();
            public List<string> ValueList { get; set; } = new List<string>();

            /// <summary>
            /// True only with at least one entry and lists of equal length, which
            /// AnalysisContentDic needs before indexing both.
            /// </summary>
            public bool IsEable
            {
                get
                {
                    if (TypeList.Count > 0 && TypeList.Count == ValueList.Count)
                        return true;
                    return false;
                }
            }
        }

        /// <summary>
        /// One line of a grouped item, or an entry set up with an item number and content type for
        /// writing out.
        /// </summary>
        private class GoogleDataModel
        {
            private int _countIndex;

            /// <summary>
            /// Splits an uppercased name such as 'ITEM1.X-ABLABEL' at '.' into KeyStr 'ITEM1' and
            /// TypeStr 'X-ABLABEL', and marks it as a label. IsEable becomes true only with exactly
            /// two parts, so an empty name or parameters containing '.' leave it false.
            /// </summary>
            public GoogleDataModel(string typeStr, string valueStr)
            {
                if (!string.IsNullOrEmpty(typeStr))
                {
                    typeStr = typeStr.ToUpper().Trim();
                    string[] strs = typeStr.Split('.');
                    if (strs.Length == 2)
                    {
                        KeyStr = strs[0];
                        TypeStr = strs[1];
                        ValueStr = valueStr;
                        IsLabel = strs[1] == ("X-ABLabel").ToUpper();
                        IsEable = true;
                    }
                }
            }

            /// <summary>
            /// countIndex is the item number that GetExportTypeStr prints.
            /// </summary>
            public GoogleDataModel(ContactContentType contentType, bool isLabel, string valueStr, int countIndex, string typeStr = "")
            {
                ContentType = contentType;
                IsLabel = isLabel;
                ValueStr = valueStr;
                _countIndex = countIndex;
                TypeStr = typeStr;
            }

            public bool IsLabel { get; set; }

            public bool IsEable { get; set; }

            public ContactContentType ContentType { get; set; }

            public string KeyStr { get; set; } = "";

            public string TypeStr { get; set; } = "";

            public string ValueStr { get; set; } = "";

            /// <summary>
            /// Returns 'item&lt;n&gt;.&lt;type&gt;'. Item 3 holding an Email value gives
            /// 'item3.EMAIL', and a label gives 'item3.X-ABLabel'. The chosen name is written into
            /// TypeStr, and a TypeStr set beforehand is kept for non-labels.
            /// </summary>
            public string GetExportTypeStr()
            {
                if (IsLabel)
                    TypeStr = (@"X-ABLabel");
                else if (string.IsNullOrEmpty(TypeStr))
                    switch (ContentType)
                    {
                        case ContactContentType.Address:
                            TypeStr = (@"ADR");
                            break;
                        case ContactContentType.Anniversary:
                            TypeStr = (@"X-ABDATE");
                            break;
                        case ContactContentType.Email:
                            TypeStr = (@"EMAIL");
                            break;
                        case ContactContentType.IM:
                            TypeStr = (@"X-IMADDRESS");
                            break;
                        case ContactContentType.Phone:
                            TypeStr = (@"TEL");
                            break;
                        case ContactContentType.Relation:
                            TypeStr = (@"X-ABRELATEDNAMES");
                            break;
                        case ContactContentType.Url:
                            TypeStr = (@"URL");
                            break;
                    }
                return string.Format("item{0}.{1}", _countIndex, TypeStr);
            }
        }


        #endregion
    }
}
