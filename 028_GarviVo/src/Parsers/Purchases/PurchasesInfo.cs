/*
 * Holds the result of purchase parsing: the tracks found, a flag for whether any were found, and a
 * last-update time.
 */
using System;
using System.Collections.Generic;
using GarviVo.Parsers.iTunesDB;

namespace GarviVo.Parsers.Purchases
{
	public class PurchasesInfo
	{
        private bool _hasPurchases;
        private DateTime _lastUpdateTime;
        /// <summary>
        /// The list is created with the object, so PurchasesTracks is not null unless a caller sets
        /// it to null.
        /// </summary>
        private List<Track> _purchasesTracks = new List<Track>();

        public bool HasPurchases
        {
            get { return _hasPurchases; }
            set { _hasPurchases = value; }
        }

        public DateTime LastUpdateTime
        {
            get { return _lastUpdateTime; }
            set { _lastUpdateTime = value; }
        }

        public List<Track> PurchasesTracks
        {
            get { return _purchasesTracks; }
            set { _purchasesTracks = value; }
        }

        /// <summary>
        /// Gives the first track whose DBId equals the given id, or null when there is none.
        /// </summary>
        public Track FindByDBId(long id)
        {
            return PurchasesTracks.Find(t => t.DBId == id);
        }
	}
}
