using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace GarviVo.Databinding
{
	public class DataBoundList<T> : SortableFilteringBindingList<T>
	{
		/// <summary>
		/// Constructor. Sets default values for operations that are allowed and registers for list changed
		/// events.
		/// </summary>
		internal DataBoundList()
		{
			this.AllowRemove = false;
			this.AllowEdit = true;
			this.AllowNew = false;
			this.ListChanged += new ListChangedEventHandler(DataBoundTrackList_ListChanged);

            // On, so the ItemAdded handler runs and additions reach OriginalList.
            this.RaiseListChangedEvents = true;
		}

		/// <summary>
		/// Implements the remove method. We override this to keep the original list synced
		/// with this list.
		/// </summary>
		/// <param name="index"></param>
		protected override void RemoveItem(int index) 
		{
			if(this.OriginalList.Count > 0)
			{
				// Must run before base.RemoveItem, while this[index] still refers to the item
				// being removed.
				this.OriginalList.Remove(this[index]);
			}
			base.RemoveItem(index);
		}

		/// <summary>
		/// Take care of list changed event when a new value is added to the list. We impliment
		/// this to keep the original list synced with this list.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void DataBoundTrackList_ListChanged(object sender, ListChangedEventArgs e)
		{
			if(e.ListChangedType == ListChangedType.ItemAdded)
			{
				if(this.OriginalList.Count > 0)
				{
					this.OriginalList.Add(this[e.NewIndex]);
				}
			}
		}

        public T Find(Predicate<T> match)
        {
            // Assumes Items is a List<T>. Returns default(T) when nothing matches.
            return ((List<T>)this.Items).Find(match);
        }

        public List<T> FindAll(Predicate<T> match)
        {
            // Returns an empty list, not null, when nothing matches.
            return ((List<T>)this.Items).FindAll(match);
        }
    }
}
