/*
 * Names the query keys for custom dimensions 1 to 4 and 7 that the hit builder appends to each
 * analytics request.
 */
namespace ToolsHelper.GoogleTracing
{
    public class CusDimensionSpider
    {
        /// <summary>
        /// 自定义维度
        /// </summary>
        public const string CUSTOMER_METRIC1 = "cd1";
        public const string CUSTOMER_METRIC2 = "cd2";
        public const string CUSTOMER_METRIC3 = "cd3";
        public const string CUSTOMER_METRIC4 = "cd4";

        /// <summary>
        /// 软件版本号
        /// </summary>
        public const string SOFTWARE_VERSION = "cd7";
    }
}
