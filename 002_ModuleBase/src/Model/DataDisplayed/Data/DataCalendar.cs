/*
 * Holds one calendar event for display and search. Setting StartDateTime or EndDateTime stores
 * formatted strings and the value, then copies the value into StartTime or EndTime. The setters of
 * StartTime and EndTime call Compare. When start and end fall on the same calendar day but the
 * start time is later, Compare moves EndTime through ChangeTime. Search matches Title, Description
 * or Location, ignoring case.
 */
using System;
using System.Linq;
using Module.Base.Model.DataDisplayed;
using Project.Enums.Data;
using Resource.Utilities;

namespace Module.Base.Model.DataDisplayed.Data
{
    public class DataCalendar : DataItemBase
    {
        /// <summary>
        /// StartTime and EndTime are kept apart from StartDateTime and EndDateTime. ChangeTime only
        /// rewrites EndTime, so EndDateTime and EndDateTimeString keep the value that was given.
        /// </summary>
        private DateTime? startTime;

        private DateTime? endTime;

        private DateTime? startDateTime;
        private DateTime? endDateTime;

        public double Id { get; set; }

        public int CalendarId { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public string StartDateTimeString { get; set; }

        public string EndDateTimeString { get; set; }

        public string Location { get; set; }

        public DateTime? StartTime
        {
            get { return this.startTime; }
            set
            {
                // The value is stored before Compare runs, so the check sees the new start.
                SetProperty(ref this.startTime, value);
                this.Compare(true);
            }
        }

        public DateTime? EndTime
        {
            get { return this.endTime; }
            set
            {
                SetProperty(ref this.endTime, value);
                this.Compare(false);
            }
        }

        public DateTime? StartDateTime
        {
            get
            {
                return this.startDateTime;
            }
            set
            {
                // Month-day-year, with a 24-hour clock in the full string. A null value sets both
                // strings to null, which replaces the "--" default.
                this.StartDateString = value.HasValue ? value.Value.ToString("MM-dd-yyyy") : null;
                this.StartDateTimeString = value.HasValue ? value.Value.ToString("MM-dd-yyyy HH:mm:ss") : null;
                SetProperty(ref this.startDateTime, value);
                // StartTime is copied last, so the Compare it triggers already sees the new
                // startDateTime.
                this.StartTime = value;
            }
        }

        public DateTime? EndDateTime
        {
            get { return this.endDateTime; }
            set
            {
                this.EndDateTimeString = value.HasValue ? value.Value.ToString("MM-dd-yyyy HH:mm:ss") : null;
                SetProperty(ref this.endDateTime, value);
                // EndTime is set after the backing field, so Compare(false) sees the new end date.
                this.EndTime = value;

            }
        }


        public string Name { get; set; } = "--";

        public string StartDateString { get; set; } = "--";

        public DataCalendar()
        {
            this.ItemType = DataCategory.Calendar;
        }

        /// <summary>
        /// The same-day test uses StartDateTime and EndDateTime, while the hour and minute test
        /// uses StartTime and EndTime, and seconds are ignored. For example, on one day a start of
        /// 10:30 and an end of 09:00 gives 10 &gt; 9, which adjusts the end. A start of 10:30 and
        /// an end of 10:15 has equal hours, then 30 &gt; 15, which also adjusts it.
        /// </summary>
        private void Compare(bool start)
        {
            var startYear = this.StartDateTime?.Year;
            var endYear = this.EndDateTime?.Year;
            if (startYear == endYear)
            {
                var startMonth = this.StartDateTime?.Month;
                var endMonth = this.EndDateTime?.Month;

                if (startMonth == endMonth)
                {
                    var startDay = this.StartDateTime?.Day;
                    var endDay = this.EndDateTime?.Day;
                    if (startDay == endDay)
                    {
                        var startHour = this.StartTime?.Hour;
                        var endHour = this.EndTime?.Hour;
                        // A lifted comparison with a null operand is false, so nothing changes
                        // when either time is missing.
                        if (startHour > endHour)
                        {
                            this.ChangeTime(start);
                            return;
                        }

                        if (startHour == endHour)
                        {
                            var startMinute = this.StartTime?.Minute;
                            var endMinute = this.EndTime?.Minute;
                            if (startMinute > endMinute)
                            {
                                this.ChangeTime(start);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// With start=true, the end becomes start plus one hour, so 10:30 gives 11:30. With
        /// start=false, the end snaps to the start. The EndTime assignment runs Compare(false)
        /// again. For a 23:30 start, the end becomes 00:30, and since the dates still compare as
        /// one day, 23 &gt; 0 sets the end to 23:30. The next check then finds equal times and
        /// stops.
        /// </summary>
        private void ChangeTime(bool start)
        {
            if (start)
            {
                this.EndTime = this.StartTime?.AddHours(1);
            }
            else
            {
                this.EndTime = this.StartTime;
            }
        }

        /// <summary>
        /// Same pattern as the other items: add matching children, or children whose subtree still
        /// holds matches, then run the base step.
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

            // A null field is skipped, and any one of the three fields matching is enough.
            return (this.Title?.ToLower().Contains(searchText) ?? false)
                   || (this.Description?.ToLower().Contains(searchText) ?? false)
                   || (this.Location?.ToLower().Contains(searchText) ?? false);
        }
    }
}
