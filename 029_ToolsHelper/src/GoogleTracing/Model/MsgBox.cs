/*
 * Groups tracking entries under one type, copying the given list so later changes to the caller's
 * list don't reach it.
 */
using System.Collections.Generic;
using ToolsHelper.Enum;

namespace ToolsHelper.GoogleTracing.Model
{
    [System.Serializable]
    public class MsgBox
    {
        public trackingType_t _type;
        public IList<Msg> _msgList;

        public MsgBox(trackingType_t type, IList<Msg> msgList)
        {
            this._type = type;
            this._msgList = new List<Msg>(msgList);
        }
    }
}
