/*
 * Holds one calendar entry for export: title, description, place, and start and end times that are
 * nullable, so a missing time stays null rather than a default date.
 */
using System;

namespace Service.Export.Model
{
    public class ECalendarModel : EModelBase
    {
        public string Title
        {
            get;
            set;
        }

        public string Description
        {
            get;
            set;
        }

        public string Place
        {
            get;
            set;
        }

        public DateTime? StartDateTime
        {
            get;
            set;
        }

        public DateTime? EndDateTime
        {
            get;
            set;
        }
    }
}
