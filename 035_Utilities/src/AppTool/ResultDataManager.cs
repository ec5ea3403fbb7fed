using System.Collections.Generic;

namespace Utilities.AppTool
{
    /// <summary>
    /// Keeps the items of the running transfer that were not transferred, with the reason, for
    /// the result page.
    /// </summary>
    public class ResultDataManager
    {
        private static readonly ResultDataManager _instance = new ResultDataManager();
        private readonly object _lock = new object();

        public static ResultDataManager Instance
        {
            get { return _instance; }
        }

        public List<ResultModel> ResultList { get; } = new List<ResultModel>();

        /// <summary>
        /// How many items of the running transfer went through.
        /// </summary>
        public double SuccessCount { get; private set; }

        public void AddSuccessCount(double count)
        {
            lock (_lock)
            {
                SuccessCount += count;
            }
        }

        /// <summary>
        /// As Record, with what went wrong (a message or the exception).
        /// </summary>
        public void Record(TransmissionType type, EnumTransferResult result, object transferItem, object reason)
        {
            lock (_lock)
            {
                ResultList.Add(new ResultModel { TransmissionType = type, FailedType = result, TransferItem = transferItem, Reason = reason });
            }
        }

        public void Record(TransmissionType type, EnumTransferResult result, object transferItem)
        {
            lock (_lock)
            {
                ResultList.Add(new ResultModel { TransmissionType = type, FailedType = result, TransferItem = transferItem });
            }
        }
        /// <summary>
        /// How many items the running transfer handles.
        /// </summary>
        public double TotalCount { get; private set; }

        /// <summary>
        /// How many items were recorded as not transferred.
        /// </summary>
        public double FailedCount
        {
            get
            {
                lock (_lock)
                {
                    return ResultList.Count;
                }
            }
        }

        public void AddTotalCount(double count)
        {
            lock (_lock)
            {
                TotalCount += count;
            }
        }

        /// <summary>
        /// Forgets the last transfer's results and counts, before a new one starts.
        /// </summary>
        public static void ClearRecord()
        {
            lock (_instance._lock)
            {
                _instance.ResultList.Clear();
                _instance.SuccessCount = 0;
                _instance.TotalCount = 0;
            }
        }
    }
}
