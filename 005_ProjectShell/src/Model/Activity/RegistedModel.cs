/*
 * Holds the fields of a registration record, and its getters normalise the order ID and the
 * available count.
 */
using System;
using System.Collections.Generic;

namespace Project.Shell.Model.Activity
{
    class RegistedModel
    {
        private string orderID;

        private int availableCount;

        public string Email { get; set; }

        public string OrderID
        {
            get 
            {
                // A null order ID is stored back as an empty string, so reads never return null.
                if (string.IsNullOrEmpty(this.orderID))
                {
                    this.orderID = "";
                }
                return orderID;
            }
            set { orderID = value; }
        }

        public string MachineCode { get; set; }

        public string Platform { get; set; } = "Win";

        public List<string> ConnectedList { get; set; }

        public List<string> WaitList { get; set; }

        public int AvailableCount
        {
            get
            {
                // Negative counts are clamped, so -3 is stored and returned as 0.
                if (this.availableCount < 0)
                { this.availableCount = 0; }
                return availableCount;
            }
            set { availableCount = value; }
        }

        public DateTime EndTime { get; set; }
    }
}
