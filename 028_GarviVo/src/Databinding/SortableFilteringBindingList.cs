using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace GarviVo.Databinding
{
    /// <summary>
    /// A binding list that a bound view can sort by a property, and that can show only the items
    /// a filter keeps. While a filter is on, OriginalList holds every item (it is empty otherwise),
    /// so that additions and removals made meanwhile reach the full list too.
    /// </summary>
    public class SortableFilteringBindingList<T> : BindingList<T>
    {
        private bool _isSorted;
        private PropertyDescriptor _sortProperty;
        private ListSortDirection _sortDirection;

        protected List<T> OriginalList { get; } = new List<T>();

        protected override bool SupportsSortingCore
        {
            get { return true; }
        }

        protected override bool IsSortedCore
        {
            get { return _isSorted; }
        }

        protected override PropertyDescriptor SortPropertyCore
        {
            get { return _sortProperty; }
        }

        protected override ListSortDirection SortDirectionCore
        {
            get { return _sortDirection; }
        }

        protected override void ApplySortCore(PropertyDescriptor prop, ListSortDirection direction)
        {
            List<T> items = (List<T>)this.Items;
            Comparison<T> compare = (a, b) => Comparer<object>.Default.Compare(prop.GetValue(a), prop.GetValue(b));
            items.Sort(direction == ListSortDirection.Ascending ? compare : (a, b) => compare(b, a));
            _sortProperty = prop;
            _sortDirection = direction;
            _isSorted = true;
            OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
        }

        protected override void RemoveSortCore()
        {
            _isSorted = false;
            _sortProperty = null;
        }

        /// <summary>
        /// Shows only the items the filter keeps; the full list stays in OriginalList.
        /// </summary>
        public void ApplyFilter(Predicate<T> filter)
        {
            bool raise = this.RaiseListChangedEvents;
            this.RaiseListChangedEvents = false;
            if (OriginalList.Count == 0)
            {
                OriginalList.AddRange(this.Items);
            }
            this.Items.Clear();
            foreach (T item in OriginalList.Where(i => filter(i)))
            {
                this.Items.Add(item);
            }
            this.RaiseListChangedEvents = raise;
            OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
        }

        public void RemoveFilter()
        {
            if (OriginalList.Count == 0)
            {
                return;
            }
            bool raise = this.RaiseListChangedEvents;
            this.RaiseListChangedEvents = false;
            this.Items.Clear();
            foreach (T item in OriginalList)
            {
                this.Items.Add(item);
            }
            OriginalList.Clear();
            this.RaiseListChangedEvents = raise;
            OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
        }
    }
}
