/*
 * Forms a tree of display items whose visible children live in Child. _cacheChild keeps the full
 * list whenever a filter or search has hidden some of them. FilterData and SearchData first move
 * Child into the cache and clear it, then rebuild Child from the cache; clearing the search puts
 * all items back and drops the cache. Check state flows both ways: SetChildCheck pushes a state
 * down to enabled descendants, and SetCurrentCheck derives a tri-state value from leaf counts and
 * walks up through Parent. The count methods read the cache in preference to Child, so hidden
 * items still count.
 */
using Module.Base.Enums;
using Project.Enums.Data;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Module.Base.Model.DataDisplayed
{
    [Serializable]
    public abstract class DataItemBase : ModelBase
    {
        /// <summary>
        /// Null while nothing is filtered; when set, it is the full child list and Child is only
        /// the visible subset.
        /// </summary>
        public List<DataItemBase> _cacheChild;
        public DataItemBase()
        {
            Child = new ObservableCollection<DataItemBase>();
        }

        public bool IsCanLoadThumbnail { get; set; } = true;

        /// <summary>
        /// When true, a node with no children counts as one leaf in the count methods; when false
        /// it counts as nothing.
        /// </summary>
        public bool IsAsChildren { get; set; } = true;

        private bool isCheckEnabled = true;

        public object OriginalData { get; set; }

        public List<object> iOSOriginalData { get; set; }

        public bool IsLoadingThumbnail { get; set; } = false;

        public bool IsThumbnailLoaded { get; set; } = false;

        public bool IsCheckEnabled
        {
            get => isCheckEnabled; set
            {
                SetProperty(ref isCheckEnabled, value);
            }
        }

        public bool IsDeleted { get; set; }

        public bool IsHasDeletedData
        {
            get
            {
                if (IsDeleted)
                    return true;
                if (_cacheChild != null)
                    return _cacheChild.FirstOrDefault(p => p.IsHasDeletedData) != null;
                return Child.FirstOrDefault(p => p.IsHasDeletedData) != null;
            }
        }

        public string SearchText { get; set; }


        public DataCategory ItemType { get; set; }

        public FormatType Exportgory { get; set; }


        public ModelBase Parent { get; set; }

        public ObservableCollection<DataItemBase> Child { get; set; }

        /// <summary>
        /// 0 shows all, 1 existing only, 2 deleted only. It starts at 0, so a first call to
        /// ShowAllData returns at once.
        /// </summary>
        public int LastListMode { get; private set; }

        private DelegateCommand<object> commandCheckBoxClick;

        public DelegateCommand<object> CommandCheckBoxClick
        {
            get => commandCheckBoxClick; set
            {
                SetProperty(ref commandCheckBoxClick, value);
            }
        }

        protected string _defaultValue = "--";

        /// <summary>
        /// Clears any active search first, so the mode filter works on the full list; mode values
        /// other than 1 and 2 show everything.
        /// </summary>
        public void FilterData(int mode)
        {
            SearchData("");

            switch (mode)
            {
                case 1: ShowExistData(); break;
                case 2: ShowDelectedData(); break;
                default: ShowAllData(); break;
            }
        }
        void ShowDelectedData()
        {
            // Repeating the current mode does nothing, which avoids caching and rebuilding again.
            if (LastListMode == 2)
                return;

            LastListMode = 2;


            // Caches the full list on first use and empties Child so the loop below can refill it.
            CacheData();
            foreach (var p in _cacheChild)
            {
                // Each child filters its own subtree first. A child is kept if anything survived
                // under it or if it is itself deleted, so a non-deleted parent with no deleted
                // descendants is hidden.
                p.ShowDelectedData();
                if (p.Child.Count > 0)
                {
                    Child.Add(p);
                }
                else if (p.IsDeleted)
                {
                    Child.Add(p);
                }
            }
        }
        void ShowExistData()
        {
            if (LastListMode == 1)
                return;
            LastListMode = 1;

            CacheData();

            foreach (var p in _cacheChild)
            {
                // Mirrors ShowDelectedData: a child stays if something under it survived or if it
                // is itself not deleted.
                p.ShowExistData();

                if (p.Child.Count > 0)
                {
                    Child.Add(p);
                }
                else if (p.IsDeleted == false)
                {
                    Child.Add(p);
                }
            }
        }

        public void ShowAllData()
        {
            if (LastListMode == 0)
                return;

            LastListMode = 0;

            CacheData();

            foreach (var p in _cacheChild)
            {
                // Both branches add the child, so every cached child returns to Child; the cache
                // stays in place afterwards.
                p.ShowAllData();
                if (p.Child.Count > 0)
                {
                    Child.Add(p);
                }
                else
                {
                    Child.Add(p);
                }
            }
        }

        public void SearchData(string searchText)
        {
            // Returns early when searchText is null or equals the current text ignoring case. At
            // first SearchText is null, so an empty search still runs once.
            if (searchText?.Equals(SearchText, StringComparison.OrdinalIgnoreCase) ?? true)
                return;

            CacheData();

            SearchText = searchText;

            // An empty search restores every cached child at every level and drops the cache. It
            // also resets LastListMode to 0, so any mode filter is cleared too.
            if (string.IsNullOrEmpty(searchText))
            {
                _cacheChild.ForEach(p => p.SearchData(searchText));
                Child.AddRange(_cacheChild);
                _cacheChild = null;
                LastListMode = 0;
            }
            else
            {
                // Subclasses refill Child from _cacheChild with matches; the base override does
                // nothing, which leaves Child empty.
                OnSearchData(searchText);
            }
        }
        private void CacheData()
        {
            // The cache is taken only once, so repeated filters start from the full list rather
            // than from the current visible subset.
            if (_cacheChild == null)
            {
                _cacheChild = new List<DataItemBase>();
                _cacheChild.AddRange(Child);
            }
            Child.Clear();
        }

        protected virtual void OnSearchData(string searchText)
        {

        }

        public virtual bool IsMatchSearch(string searchText)
        {
            return false;
        }



        /// <summary>
        /// Registers this node's handler, then recurses through the items currently in Child.
        /// </summary>
        public void RegistCheckChangedEvent()
        {
            CheckChangedEvent += Current_CheckChangedEvent;
            foreach (var item in Child)
            {
                item.RegistCheckChangedEvent();
            }
        }
        public void UnregistCheckChangedEvent()
        {
            CheckChangedEvent -= Current_CheckChangedEvent;
            foreach (var item in Child)
            {
                item.UnregistCheckChangedEvent();
            }
        }

        private void Current_CheckChangedEvent(SelectionChagedArg obj)
        {
            // Once a handler has processed an argument and set IsHandled, any other handler that
            // receives the same argument returns here.
            if (obj.IsHandled)
                return;

            // IsChangeChild pushes the changed item's state to its subtree; IsChangeParent
            // recomputes its parent's tri-state from the counts.
            if (obj.IsChangeChild)
            {
                ((DataItemBase)obj.Data).SetChildCheck(obj.Data.IsChecked);
            }
            if (obj.IsChangeParent)
            {
                ((DataItemBase)((DataItemBase)obj.Data).Parent)?.SetCurrentCheck();
            }

            obj.IsHandled = true;

            // Listeners added by RegistCheckedChangedEvent on this node are told that a check
            // change was handled.
            ChildCheckChangedEvent?.Invoke(this);
        }

        public void SetChildCheck(bool? isChecked)
        {
            // Uses the full cached list when present, so hidden items follow the new state too.
            // Disabled items are skipped along with their whole subtree.
            if (_cacheChild != null)
            {
                foreach (var item in _cacheChild)
                {
                    if (item.isCheckEnabled)
                    {
                        item.SetChecked(isChecked, false, false, false);
                        item.SetChildCheck(isChecked);
                    }
                }
            }
            else
            {
                foreach (var item in Child)
                {
                    if (item.isCheckEnabled)
                    {
                        item.SetChecked(isChecked, false, false, false);
                        item.SetChildCheck(isChecked);
                    }
                }
            }
        }

        public void SetCurrentCheck()
        {
            // With 3 enabled leaves, 1 checked gives null (partly checked), 0 gives false and 3
            // gives true. With no leaves at all, check is 0 and the state is false.
            int total = GetTotalCount();
            int check = GetCheckedCount();

            bool? isCheck;
            if (check == 0)
            {
                isCheck = false;
            }
            else if (check < total)
            {
                isCheck = null;
            }
            else
            {
                isCheck = true;
            }
            // After setting its own state the node asks its parent to recompute, so the change
            // climbs to the root.
            SetChecked(isCheck, false, false, true);
            ((DataItemBase)Parent)?.SetCurrentCheck();
        }

        public int GetTotalCount()
        {
            // A disabled node and its whole subtree count as zero leaves.
            if (isCheckEnabled == false)
                return 0;

            int total = 0;
            // A non-empty cache wins over Child, so filtered-out leaves still count. A parent
            // counts only its leaves, never itself.
            if (_cacheChild?.Any() ?? false)
            {
                for (int i = 0; i < _cacheChild.Count; i++)
                {
                    total += _cacheChild[i].GetTotalCount();
                }
            }
            else if (Child.Count > 0)
            {
                for (int i = 0; i < Child.Count; i++)
                {
                    total += Child[i]?.GetTotalCount() ?? 0;
                }
            }
            else if (IsAsChildren)
            {
                total += 1;
            }
            return total;
        }

        public int GetSelectedCount()
        {
            // Unlike the other counts it does not check IsCheckEnabled, and it reads IsSelected
            // rather than IsChecked.
            int total = 0;
            if (_cacheChild?.Any() ?? false)
            {
                total += _cacheChild.Sum(p => p.GetSelectedCount());
            }
            else if (Child.Count > 0)
            {
                total += Child.Sum(p => p.GetSelectedCount());
            }
            else if (IsAsChildren && IsSelected)
            {
                total += 1;
            }
            return total;
        }

        public int GetCheckedCount(bool isOnlyDeleted = false)
        {
            if (isCheckEnabled == false)
                return 0;

            int total = 0;
            if (_cacheChild?.Any() ?? false)
            {
                total += _cacheChild.Sum(p => p.GetCheckedCount(isOnlyDeleted));
            }
            else if (Child.Count > 0)
            {
                total += Child.Sum(p => p.GetCheckedCount(isOnlyDeleted));
            }
            else if (IsAsChildren)
            {
                // A partly checked (null) leaf counts as checked here; with isOnlyDeleted true
                // only deleted leaves are counted.
                if (IsChecked != false)
                {
                    if ((isOnlyDeleted && IsDeleted) || !isOnlyDeleted)
                        total += 1;
                }
            }
            return total;
        }

        /// <summary>
        /// By default counts deleted leaves that are checked or partly checked; pass false to count
        /// every deleted leaf.
        /// </summary>
        public int GetDeletedCount(bool isOnlyChecked = true)
        {
            if (isCheckEnabled == false)
                return 0;

            int total = 0;
            if (_cacheChild?.Any() ?? false)
            {
                total += _cacheChild.Sum(p => p.GetDeletedCount(isOnlyChecked));
            }
            else if (Child.Count > 0)
            {
                total += Child.Sum(p => p.GetDeletedCount(isOnlyChecked));
            }
            else if (IsAsChildren)
            {
                if (IsDeleted)
                {
                    if (isOnlyChecked)
                    {
                        if (IsChecked != false)
                            total += 1;
                    }
                    else
                    {
                        total += 1;
                    }
                }
            }
            return total;
        }

        /// <summary>
        /// Adds the action to this node and, recursively, to the items currently in Child.
        /// </summary>
        public void RegistCheckedChangedEvent(Action<DataItemBase> action)
        {
            ChildCheckChangedEvent += action;
            foreach (var item in Child)
            {
                item.RegistCheckedChangedEvent(action);
            }
        }

        public void UnregistCheckedChangedEvent(Action<DataItemBase> action)
        {
            ChildCheckChangedEvent -= action;
            foreach (var item in Child)
            {
                item.UnregistCheckedChangedEvent(action);
            }
        }

        /// <summary>
        /// Raised by Current_CheckChangedEvent after it handles an argument, passing this node.
        /// </summary>
        private event Action<DataItemBase> ChildCheckChangedEvent;

        /// <summary>
        /// Every checked item, deleted or not.
        /// </summary>
        public List<object> GetSelectedItem()
        {
            return GetSelectedItem(false);
        }

        /// <summary>
        /// The base returns an empty list; each subclass decides what its selection exports.
        /// </summary>
        public virtual List<object> GetSelectedItem(bool isDeleted, int limitCount = -1)
        {
            return new List<object>();
        }
    }
}
