/*
 * Groups calendar events under one parent record, keeps child selection in step with the group,
 * and builds selections from checked children. Selecting the group passes the selection on to a
 * child. GetSelectedItem branches on the type of OriginalData. For an IMBCalendarAccount it
 * returns one new account whose Event list holds only the chosen events. For a CalendarDALModel it
 * returns the chosen children's OriginalData directly. A positive limitCount caps how many
 * children are taken.
 */
using DB.AndroidDataBase.Model.InfomationModel;
using System.Collections.Generic;
using System.Linq;

namespace Module.Base.Model.DataDisplayed.Data
{
    public class DataCalendarGroup : DataItemBase
    {
        public string GroupName { get; set; }

        public DataCalendarGroup()
        {
            this.IsAsChildren = false;
            // The handler is attached in the constructor, so it is active for the whole life of
            // the group.
            SelectionChangedEvent += this.DataCalendarGroup_SelectionChangedEvent;
        }

        /// <summary>
        /// Acts only when the group itself becomes selected. An already selected child is set to
        /// false and then true again, so its selection is applied again rather than assigned the
        /// same value. With no selected child, the first child is selected. An empty Child does
        /// nothing.
        /// </summary>
        private void DataCalendarGroup_SelectionChangedEvent(SelectionChagedArg obj)
        {
            if (this.IsSelected)
            {
                var first = this.Child.FirstOrDefault(p => p.IsSelected);
                if (first == null)
                {
                    first = this.Child.FirstOrDefault();
                    if (first != null)
                    {
                        first.IsSelected = true;
                    }
                }
                else
                {
                    first.IsSelected = false;
                    first.IsSelected = true;
                }
            }
        }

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

        public override List<object> GetSelectedItem(bool isDeleted, int limitCount = -1)
        {
            // count is lowered once for each child added. For example, limitCount 2 breaks right
            // after the second event. A limitCount of zero or less sets no cap.
            int count = limitCount;
            var inSelectedRows = new List<object>();
            // Unlike the child test, this lets the null (partly checked) group state through.
            if (this.IsChecked != false)
            {
                if (this.OriginalData is IMBCalendarAccount iMami)
                {
                    // The new account is built from the original with its Event list emptied and
                    // then refilled. It is added to the result first, so it is returned even when
                    // no event qualifies.
                    var account = new IMBCalendarAccount(iMami);
                    inSelectedRows.Add(account);
                    account.Event.Clear();

                    // Without a search cache Child is read. Otherwise the full cached list is
                    // read, so checked events hidden by a search still count.
                    if (this._cacheChild == null)
                    {
                        foreach (var it in this.Child)
                        {
                            if (it.IsChecked == true)
                            {
                                if ((isDeleted && it.IsDeleted) || !isDeleted)
                                {
                                    // Each child's OriginalData must be an
                                    // IMBCalendarAccount.Types.Event, or the cast fails.
                                    account.Event.Add((IMBCalendarAccount.Types.Event)it.OriginalData);
                                    if (limitCount > 0 && --count <= 0)
                                    {
                                        break;
                                    }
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
                                    account.Event.Add((IMBCalendarAccount.Types.Event)it.OriginalData);
                                    if (limitCount > 0 && --count <= 0)
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                else if (this.OriginalData is CalendarDALModel)
                {
                    // Flat case: the children's data is returned as separate entries. If
                    // OriginalData is neither type, the list stays empty.
                    if (this._cacheChild == null)
                    {
                        foreach (var it in this.Child)
                        {
                            if (it.IsChecked == true)
                            {
                                if ((isDeleted && it.IsDeleted) || !isDeleted)
                                {
                                    inSelectedRows.Add(it.OriginalData);
                                    if (limitCount > 0 && --count <= 0)
                                    {
                                        break;
                                    }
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
                                    inSelectedRows.Add(it.OriginalData);
                                    if (limitCount > 0 && --count <= 0)
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return inSelectedRows;
        }

    }
}
