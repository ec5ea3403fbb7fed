/*
 * Converts Android call-log records between two shapes: the device-side protobuf contact form and
 * the PC-side ECallLogModel form. For the device, single call rows are grouped by number into
 * IMBCallContact entries, each holding its calls as History items with a string type code.
 * CallHistoryModel rows are first mapped onto CallHistoryDALModel so that both row kinds can be
 * grouped together. For the PC, contacts and rows become ECallLogModel entries, and rows are
 * merged by display name. The codes written in ConvertToCallLog and read back in MatchCallLogType
 * form one table that both directions depend on.
 */
using DB.AndroidDataBase.Model.InfomationModel;
using Google.Protobuf.Collections;
using Service.Export.Enums;
using Service.Export.Model;
using SqliteDAO.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using Utilities.Converts;
using Utilities.Extensions;
using CallingFlags = DB.AndroidDataBase.Model.InfomationModel.CallingFlags;

namespace Service.Export.ExportService.Android.DataConvert
{
    /// <summary>
    /// 数据转换器
    /// </summary>
    internal class ConvertCallLog : ConvertBase
    {
        /// <summary>
        /// 转换ExportToDeviceModel类型
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        internal override List<object> ConvertToExportToDeviceModel(List<object> list)
        {
            // p1 collects contacts that already have the device form, and p2 collects single call
            // rows that still have to be grouped. Items of any other type are dropped without
            // notice.
            var p1 = new List<IMBCallContact>();
            var p2 = new List<CallHistoryDALModel>();

            foreach (var l in list)
            {
                if (l is CallHistoryDALModel hw)
                {
                    p2.Add(hw);
                }
                else if (l is CallHistoryModel cm)
                {
                    p2.Add(ConvertToCallLog(cm));
                }
                else if (l is IMBCallContact i)
                {
                    p1.Add(i);
                }
            }

            // Grouped rows are added after the ready-made contacts, so the input contacts stay at
            // the front. A contact passed in is not merged with a group for the same number.
            p1.AddRange(ConvertToCallLog(p2));
            return p1.OfType<object>().ToList();
        }

        private List<IMBCallContact> ConvertToCallLog(List<CallHistoryDALModel> list)
        {
            var getResult = new List<IMBCallContact>();
            // GroupBy keeps the order in which each address first appears, and rows keep their
            // input order inside a group. For example, rows for A, B, A give two contacts: A with
            // two history items, then B with one.
            foreach (var cg in list.GroupBy(p => p.Address))
            {
                // Rows whose address is null or empty are dropped completely, so no contact is
                // ever created without a number.
                if (!string.IsNullOrEmpty(cg.Key))
                {
                    var log = new IMBCallContact() { CcPhoneNumber = cg.Key };
                    getResult.Add(log);
                    cg.ToList().ForEach(p =>
                    {
                        // Each history item carries the raw HDate and also the same date as
                        // MM-dd-yyyy HH:mm:ss text produced by ConvertDateTimeAuto.
                        var send = new IMBCallContact.Types.History
                        {
                            HPhoneNumber = p.Address,
                            HDuration = p.Duration,
                            HDate = p.Date,
                            HDateTimeString = p.Date.ConvertDateTimeAuto().ToString("MM-dd-yyyy HH:mm:ss")
                        };
                        // The codes are the ones MatchCallLogType reads back. Any change to one
                        // table has to be checked against the other.
                        switch (p.CallingType)
                        {
                            case CallingFlags.INCOMING:
                                send.HType = "1";
                                break;

                            case CallingFlags.OUTGOING:
                                send.HType = "2";
                                break;

                            case CallingFlags.MISSED:
                                send.HType = "3";
                                break;

                            // Rejected calls share code "3" with missed calls, so the two cannot
                            // be told apart afterwards.
                            case CallingFlags.REJECTED:
                                send.HType = "3";
                                break;

                            case CallingFlags.BLOCKED:
                                send.HType = "4";
                                break;

                            // Any other calling type leaves HType unset, and MatchCallLogType then
                            // reads that item as Unknown.
                            default:
                                break;
                        }
                        log.History.Add(send);
                    });
                }
            }
            return getResult;
        }
        /// <summary>
        /// Maps one CallHistoryModel onto the DAL row shape so it can be grouped with native rows;
        /// the duration becomes a long and the date becomes a numeric timestamp through
        /// GetTimeStamp1970.
        /// </summary>
        private CallHistoryDALModel ConvertToCallLog(CallHistoryModel model)
        {
            var log = new CallHistoryDALModel { Address = model.Address, Duration = (long)model.Duration, Date = Utilities.TimeStamp.TimeStampConverter.GetTimeStamp1970(model.Date) };
            switch (model.CallingType)
            {
                case SqliteDAO.Model.CallingFlags.INCOMING:
                    log.CallingType = CallingFlags.INCOMING;
                    break;

                case SqliteDAO.Model.CallingFlags.OUTGOING:
                    log.CallingType = CallingFlags.OUTGOING;
                    break;

                case SqliteDAO.Model.CallingFlags.MISSED:
                    log.CallingType = CallingFlags.MISSED;
                    break;

                case SqliteDAO.Model.CallingFlags.REJECTED:
                    log.CallingType = CallingFlags.REJECTED;
                    break;

                // Only the four listed source types are mapped. Any other value leaves CallingType
                // unassigned on the new row.
                default:
                    break;
            }
            return log;
        }
        /// <summary>
        /// 转换ExportToPCModel类型
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        internal override List<object> ConvertToExportToPCModel(List<object> list)
        {
            // Only IMBCallContact and CallHistoryDALModel items are converted; every other item is
            // skipped.
            var getResult = new List<ECallLogModel>();
            foreach (var l in list)
            {
                if (l is IMBCallContact contact)
                {
                    // Each contact becomes an entry of its own and is never merged, not even with
                    // another contact of the same name.
                    getResult.Add(ConvertToPCModel(contact));
                }
                else if (l is CallHistoryDALModel history)
                {
                    var log = ConvertToPCModel(history);

                    // A row whose name matches an entry built earlier, from a contact or from
                    // another row, adds its record to that entry. So two calls with one resolved
                    // name give one entry with two records. The comparison is exact and
                    // case-sensitive.
                    var any = getResult.FirstOrDefault(p => p.Name.Equals(log.Name));
                    if (any != null)
                    {
                        any.Records.AddRange(log.Records);
                    }
                    else
                    {
                        getResult.Add(log);
                    }
                }
            }
            return getResult.OfType<object>().ToList();
        }
        private ECallLogModel ConvertToPCModel(IMBCallContact contact)
        {
            var item = new ECallLogModel();
            var name = contact.CcName;
            // An empty contact name falls back to the localized CallHistoryTxTRecovery_Item text.
            // Later unnamed rows, which get the same text, then merge into this entry.
            if (name.IsNullOrEmpty())
            {
                name = Resource.Utilities.ResourceManager.GetResourceValue("CallHistoryTxTRecovery_Item");
            }
            item.Name = name;
            var list = contact.History;
            // A contact without a history list still produces an entry, only with no records.
            if (list == null)
            {
                return item;
            }

            list.ToList().ForEach(p =>
            {
                var log = new ECallHistory();
                log.Duration = (uint)p.HDuration;
                // A zero or negative HDate leaves CreateDateTime unset instead of converting it.
                if (p.HDate > 0)
                {
                    log.CreateDateTime = p.HDate.ConvertDateTimeAuto();
                }
                log.PhoneNumber = p.HPhoneNumber;
                log.Type = MatchCallLogType(p.HType);
                item.Records.Add(log);
            });
            return item;
        }
        private ECallLogModel ConvertToPCModel(CallHistoryDALModel contact)
        {
            var getResult = new ECallLogModel();

            // The name comes from GetAvailableName over Name and Address. If that result is empty,
            // the same resource text as on the contact path is used.
            var name = GetAvailableName(contact.Name, contact.Address);
            if (name.IsNullOrEmpty())
            {
                name = Resource.Utilities.ResourceManager.GetResourceValue("CallHistoryTxTRecovery_Item");
            }
            getResult.Name = name;
            // Here REJECTED and BLOCKED both become InComing_Refused. The device path instead
            // writes REJECTED as "3", which MatchCallLogType reads as InComing_Missed, so the PC
            // type of a rejected call depends on the route it took.
            var his = new ECallHistory
            {
                PhoneNumber = contact.Address,
                Duration = (uint)contact.Duration,
                CreateDateTime = contact.Date.ConvertDateTimeAuto(),
                Type = contact.CallingType == CallingFlags.INCOMING ? ECallLogType.InComing
                    : contact.CallingType == CallingFlags.OUTGOING ? ECallLogType.OutGoing
                    : contact.CallingType == CallingFlags.MISSED ? ECallLogType.InComing_Missed
                    : contact.CallingType == CallingFlags.REJECTED || contact.CallingType == CallingFlags.BLOCKED ? ECallLogType.InComing_Refused
                    : ECallLogType.Unknown,
            };
            getResult.Records.Add(his);
            return getResult;
        }

        /// <summary>
        /// Reads the codes that ConvertToCallLog writes: "1" to "4" map to incoming, outgoing,
        /// missed and refused incoming. ConvertToCallLog never writes "5", so it can only arrive on
        /// contacts passed in already built. Null, empty and unknown codes give Unknown.
        /// </summary>
        private ECallLogType MatchCallLogType(string hType)
        {
            var code = ECallLogType.Unknown;
            switch (hType)
            {
                case "1":
                    code = ECallLogType.InComing;
                    break;

                case "2":
                    code = ECallLogType.OutGoing;
                    break;

                case "3":
                    code = ECallLogType.InComing_Missed;
                    break;

                case "4":
                    code = ECallLogType.InComing_Refused;
                    break;

                case "5":
                    code = ECallLogType.OutGoing_Refused;
                    break;

                default:
                    break;
            }
            return code;
        }
    }
}
