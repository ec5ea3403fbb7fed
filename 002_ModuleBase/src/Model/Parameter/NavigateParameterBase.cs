using Core.Tracing;
using Core.Tracing.Enum;
using System.Collections.Generic;
using System.Text;

namespace Module.Base.Model.Parameter
{
    /// <summary>
    /// Base of the parameters handed from page to page: the tracking category of the flow and the
    /// tracking calls made with it.
    /// </summary>
    public abstract class NavigateParameterBase
    {
        /// <summary>
        /// Category under which the pages of this flow submit their actions.
        /// </summary>
        public EventCategory TrackingEventCategory { get; set; }

        /// <summary>
        /// Asks the page that is shown to go back. Nothing happens here; module parameters hand it on.
        /// </summary>
        public virtual void OnGoBackEvent()
        {
        }

        public void SubmitAction(EventAction action, string lable = "")
        {
            TracingUserAction.Instance.SubmitAction(TrackingEventCategory, action, lable, null, true);
        }

        /// <summary>
        /// For event names built at run time, such as "DM_Photos_To_PC".
        /// </summary>
        public void SubmitAction(string action, string lable = "")
        {
            TracingUserAction.Instance.SubmitAction(TrackingEventCategory, action, lable, null, true);
        }

        public void SubmitAction(EventAction action, TrackingLableType lableType, params object[] values)
        {
            SubmitAction(TrackingEventCategory, action, lableType, values);
        }

        public void SubmitAction(EventCategory category, EventAction action, TrackingLableType lableType, params object[] values)
        {
            TracingUserAction.Instance.SubmitAction(category, action, GetLable(lableType, values), null, true);
        }

        /// <summary>
        /// Pairs each word of the label type with the value at its place: ByWay with ("Click",
        /// "PC") gives "By: Click; Way: PC;". Words without a value are left out. Label types
        /// that are not made of such words (None, Custom, event names) give the values joined by
        /// "; ".
        /// </summary>
        public static string GetLable(TrackingLableType lableType, params object[] values)
        {
            if (lableType > TrackingLableType.WayToOperate)
            {
                return values == null ? "" : string.Join("; ", values);
            }
            List<string> words = new List<string>();
            StringBuilder word = new StringBuilder();
            foreach (char c in lableType.ToString())
            {
                if (char.IsUpper(c) && word.Length > 0)
                {
                    words.Add(word.ToString());
                    word.Clear();
                }
                word.Append(c);
            }
            words.Add(word.ToString());

            StringBuilder lable = new StringBuilder();
            for (int i = 0; i < words.Count && values != null && i < values.Length; i++)
            {
                if (lable.Length > 0)
                {
                    lable.Append(' ');
                }
                lable.Append($"{words[i]}: {values[i]};");
            }
            return lable.ToString();
        }
    }
}
