using System;
using Core.Tracing.GA4;

namespace Core.Tracing
{
    /// <summary>
    /// The program's one entry for usage events: each action is handed to GA4Service and shown to
    /// the listeners of SubmitEvent and TestAction.
    /// </summary>
    public class TracingUserAction
    {
        private static readonly TracingUserAction _instance = new TracingUserAction();

        public static TracingUserAction Instance
        {
            get { return _instance; }
        }

        private TracingUserAction()
        {
        }

        public string AppVersion { get; set; }

        public string TrackVersion { get; set; }

        public string TrackSource { get; set; }

        public string CurrentLanguage { get; set; }

        /// <summary>
        /// Custom dimension 7 (detail page), sent with every later event.
        /// </summary>
        public static string CD7
        {
            get { return GA4Service.Instance.DetailPageSource; }
            set { GA4Service.Instance.DetailPageSource = value; }
        }

        /// <summary>
        /// Custom dimension 8 (harass location), sent with every later event.
        /// </summary>
        public static string CD8
        {
            get { return GA4Service.Instance.HarassLocation; }
            set { GA4Service.Instance.HarassLocation = value; }
        }

        /// <summary>
        /// Raised with a line describing each event submitted.
        /// </summary>
        public event Action<string> SubmitEvent;

        /// <summary>
        /// Raised with the event's parameters as a query string.
        /// </summary>
        public event Action<string> TestAction;

        /// <summary>
        /// Category and action are enum values or texts; their names are what is sent.
        /// </summary>
        public void SubmitAction(object category, object action, string label = "", object values = null, bool userAction = true)
        {
            string c = category?.ToString() ?? "";
            string a = action?.ToString() ?? "";
            label = label ?? "";

            GA4Service.Tracing(c, a, label);

            SubmitEvent?.Invoke($"{DateTime.Now:HH:mm:ss} ec:{c} ea:{a} el:{label}\r\n");
            TestAction?.Invoke($"ec={Uri.EscapeDataString(c)}&ea={Uri.EscapeDataString(a)}&el={Uri.EscapeDataString(label)}");
        }
    }
}
