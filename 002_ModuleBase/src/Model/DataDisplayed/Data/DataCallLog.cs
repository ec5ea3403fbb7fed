/*
 * One call-log entry or contact group for display, with a formatted timestamp and with a direction
 * label and icon chosen by call type and deleted state. The two-argument constructor sets
 * IsDeleted and CallLogType before Init, because Init reads both to pick resource keys. Search
 * matches PhoneNumber. GetSelectedItem branches on the type of OriginalData. It returns a new call
 * contact holding only the chosen history entries, or the chosen children's own data, or, for
 * other data, every checked child whatever its deleted state.
 */
using DB.AndroidDataBase.Model.InfomationModel;
using System.Linq;
using Project.Enums.Data;
using Project.Enums.SocialApp;
using Resource.Utilities;
using Module.Base.Model.DataDisplayed;
using System;
using System.Windows.Media;

namespace Module.Base.Model.DataDisplayed.Data
{
    public class DataCallLog : DataMediaBase
    {
        public string PhoneNumber { get; set; }

        public string DateTimeString { get; set; }

        public CallEnum CallLogType { get; set; }

        public string CallLogTypeName { get; set; }

        public ImageSource CallLogImage { get; set; }

        private DateTime dateTime;

        public DateTime DateTime
        {
            get { return this.dateTime; }
            set
            {
                // Month-day-year with a 24-hour clock, refreshed on every assignment.
                this.DateTimeString = value.ToString("MM-dd-yyyy HH:mm:ss");
                this.dateTime = value;
            }
        }

        public DataCallLog()
        {
            this.ItemType = DataCategory.CallLog;
        }

        /// <summary>
        /// Chains to this() so ItemType is set first. CallLogType is an auto-property, so changing
        /// it later does not refresh the label or the icon.
        /// </summary>
        public DataCallLog(CallEnum callLogType, bool isDeleted) : this()
        {
            this.IsDeleted = isDeleted;
            this.CallLogType = callLogType;
            this.Init();
        }

        private void Init()
        {
            // The missed-call keys are defaults, so a type handled by the default branch still
            // gets the missed label and icon.
            var callLogName = "Analysis_View_MediaData_CallType_3";
            var imageName = this.IsDeleted ? "IMG_CallLogTypeDeleted_Missed" : "IMG_CallLogType_Missed";
            switch (this.CallLogType)
            {
                // Rejected calls share the outgoing label and icon.
                case CallEnum.RejectedCall:
                case CallEnum.OutgoingCall:
                case CallEnum.OutgoingSimultaneousCall:
                    {
                        callLogName = "Analysis_View_MediaData_CallType_2";
                        imageName = this.IsDeleted ? "IMG_CallLogTypeDeleted_OutGoing" : "IMG_CallLogType_OutGoing";
                        break;
                    }
                case CallEnum.IncomingCall:
                case CallEnum.IncomingSimultaneousCall:
                    {
                        callLogName = "Analysis_View_MediaData_CallType_1";
                        imageName = this.IsDeleted ? "IMG_CallLogTypeDeleted_InComing" : "IMG_CallLogType_InComing";

                        break;
                    }
                case CallEnum.MissedCall:
                    {
                        callLogName = "Analysis_View_MediaData_CallType_3";
                        imageName = this.IsDeleted ? "IMG_CallLogTypeDeleted_Missed" : "IMG_CallLogType_Missed";
                        break;
                    }
                case CallEnum.UnKown:
                    {
                        // Unknown calls use one image whatever their deleted state.
                        callLogName = "WhatsApp_Restore_Export_CallLog_UnKnown";
                        imageName = "IMG_Unknown";
                        break;
                    }
                default:
                    {
                        // Logs a warning and keeps the missed-call defaults.
                        System.Diagnostics.Trace.TraceWarning($"call log of <{this.CallLogType}> is not support to init");
                        break;
                    }
            }

            this.CallLogTypeName = ResourceManager.GetResourceValue(callLogName);
            this.CallLogImage = ResourceManager.GetImageSourceValue(imageName);
        }
        /// <summary>
        /// Adds children that match, or children whose subtree still has matches, then runs the
        /// base step.
        /// </summary>
        protected override void OnSearchData(string searchText)
        {
            foreach (var dataItem in this._cacheChild)
            {
                if (dataItem.IsMatchSearch(searchText))
                {
                    this.Child.Add(dataItem);
                }
                else
                {
                    dataItem.SearchData(searchText);
                    if (dataItem.Child.Count > 0)
                    {
                        this.Child.Add(dataItem);
                    }
                }
            }

            base.OnSearchData(searchText);
        }
        public override bool IsMatchSearch(string searchText)
        {
            searchText = searchText.ToLower();
            // Lowercasing makes the match ignore case. A null PhoneNumber never matches.
            return this.PhoneNumber?.ToLower().Contains(searchText) ?? false;
        }

        public override System.Collections.Generic.List<object> GetSelectedItem(bool isDeleted, int limitCount = -1)
        {
            int count = limitCount;

            var inSelectedRows = new System.Collections.Generic.List<object>();
            // A null (partly checked) state passes here, but each child needs exactly true.
            if (this.IsChecked != false)
            {
                if (this.OriginalData is IMBCallContact callContactData)
                {
                    // A new contact is built from the original and its History is emptied, then
                    // refilled with only the chosen entries.
                    var callContact = new IMBCallContact(callContactData);
                    callContact.History.Clear();

                    if (this._cacheChild == null)
                    {
                        foreach (var it in this.Child)
                        {
                            if (it.IsChecked == true)
                            {
                                if ((isDeleted && it.IsDeleted) || !isDeleted)
                                {
                                    // The limit is checked before each add and applies whenever
                                    // limitCount >= 0. With 2, count goes 2→1 and then 1→0 with an
                                    // add each time, and the third test finds 0 and breaks, so two
                                    // entries are kept. A limitCount of 0 keeps none, and the
                                    // default -1 keeps all.
                                    if (limitCount >= 0)
                                    {
                                        if (count-- <= 0)
                                        {
                                            break;
                                        }
                                    }
                                    // Each child's OriginalData must be an
                                    // IMBCallContact.Types.History, or the cast fails.
                                    callContact.History.Add((IMBCallContact.Types.History)it.OriginalData);
                                }
                            }
                        }
                    }
                    else
                    {
                        foreach (var it in this._cacheChild)
                        {
                            if (it.IsChecked == true)
                            {
                                if ((isDeleted && it.IsDeleted) || !isDeleted)
                                {
                                    if (limitCount >= 0)
                                    {
                                        if (count-- <= 0)
                                        {
                                            break;
                                        }
                                    }
                                    callContact.History.Add((IMBCallContact.Types.History)it.OriginalData);
                                }
                            }
                        }
                    }

                    // The contact is returned only when at least one history entry was chosen.
                    if (callContact.History.Count > 0)
                    {
                        inSelectedRows.Add(callContact);
                    }
                }
                else if (this.OriginalData is CallHistoryDALModel)
                {
                    if (this._cacheChild == null)
                    {
                        foreach (var it in this.Child)
                        {
                            if (it.IsChecked == true)
                            {
                                if ((isDeleted && it.IsDeleted) || !isDeleted)
                                {
                                    inSelectedRows.Add(it.OriginalData);
                                }
                            }
                        }
                    }
                    else
                    {
                        // The cached list is read so that checked entries hidden by a search are
                        // still returned.
                        this._cacheChild.ForEach(item =>
                        {
                            if (item.IsChecked == true)
                            {
                                if ((isDeleted && item.IsDeleted) || !isDeleted)
                                {
                                    inSelectedRows.Add(item.OriginalData);
                                }
                            }
                        });
                    }
                }
                else
                {
                    // For any other data, limitCount and isDeleted are both ignored, and every
                    // checked child is returned.
                    if (this._cacheChild == null)
                    {
                        foreach (var it in this.Child)
                        {
                            if (it.IsChecked == true)
                            {
                                inSelectedRows.Add(it.OriginalData);
                            }
                        }
                    }
                    else
                    {
                        this._cacheChild.ForEach(item =>
                        {
                            if (item.IsChecked == true)
                            {
                                inSelectedRows.Add(item.OriginalData);
                            }
                        });
                    }
                }
            }
            return inSelectedRows;
        }

    }
}
