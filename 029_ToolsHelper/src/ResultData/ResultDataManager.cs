using System.Collections.Generic;

namespace ToolsHelper.ResultData
{
    /// <summary>
    /// Collects the outcome of one transfer: the items that went through, those that failed and
    /// those skipped, each with the message key of its reason, for the result page.
    /// </summary>
    public class ResultDataManager
    {
        private static readonly object syncLock = new object();
        private static ResultDataManager _instance;

        public List<string> SuccessCollection { get; } = new List<string>();

        /// <summary>
        /// Item name -> message key of why it failed.
        /// </summary>
        public List<KeyValuePair<string, string>> FailedCollection { get; } = new List<KeyValuePair<string, string>>();

        /// <summary>
        /// Item name -> message key of why it was skipped.
        /// </summary>
        public List<KeyValuePair<string, string>> SkipCollection { get; } = new List<KeyValuePair<string, string>>();

        private ResultDataManager()
        {
        }

        public static ResultDataManager getInstence()
        {
            if (_instance == null)
            {
                lock (syncLock)
                {
                    if (_instance == null)
                    {
                        _instance = new ResultDataManager();
                    }
                }
            }
            return _instance;
        }

        public void AddFailedToCollection(string name, string reasonKey = "MSG_TranResult_Failed")
        {
            lock (syncLock)
            {
                FailedCollection.Add(new KeyValuePair<string, string>(name, reasonKey));
            }
        }

        public void AddSkipToCollection(string name, string reasonKey = "MSG_TranResult_Skiped")
        {
            lock (syncLock)
            {
                SkipCollection.Add(new KeyValuePair<string, string>(name, reasonKey));
            }
        }
    }
}
