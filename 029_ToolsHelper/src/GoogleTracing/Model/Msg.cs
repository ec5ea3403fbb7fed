/*
 * One tracking entry: the field it belongs to, a slot number and its text value.
 */
using ToolsHelper.Enum;

namespace ToolsHelper.GoogleTracing.Model
{
    [System.Serializable]
    public class Msg
    {
        public trackingField_t field;
        public int slot_id;
        public string value;
    }
}
