using Core.Tracing;
using Core.Tracing.Enum;
using Core.Tracing.GA4;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Resources.Tests
{
    public class TracingTests
    {
        /// <summary>
        /// The App's start: the first-run event is submitted before SetTraceParameter and waits;
        /// once the parameters are set it goes out, followed by the start event.
        /// </summary>
        [Fact]
        public void AppStartEvents_ReachTheAnalyticsEndpoint_InOrder_WithTheTraceParameters()
        {
            using (var server = new LocalHttpServer(204))
            {
                GA4Service.CollectUrl = server.BaseUrl + "mp/collect";

                TracingUserAction.Instance.SubmitAction(EventCategory.MainWindow, EventAction.FristOpen, EventLabel.Success);
                TracingUserAction.Instance.TrackVersion = "1.0.0";
                TracingUserAction.Instance.TrackSource = "fr_site";
                GA4Service.Instance.SetTraceParameter(TracingUserAction.Instance.TrackVersion, TracingUserAction.Instance.TrackSource, "machine-1");
                TracingUserAction.Instance.SubmitAction(EventCategory.MainWindow, EventAction.AppStart, EventLabel.Success);

                var first = server.Next();
                var second = server.Next();

                Assert.Equal("/mp/collect", first.Path);
                var sent = JObject.Parse(first.Body);
                Assert.Equal("machine-1", (string)sent["user_id"]);
                var e = sent["events"][0];
                Assert.Equal("MainWindow", (string)e["name"]);
                Assert.Equal("FristOpen", (string)e["params"]["ea"]);
                Assert.Equal("Success", (string)e["params"]["el"]);
                Assert.Equal("1.0.0", (string)e["params"]["soft_trackversion"]);
                Assert.Equal("fr_site", (string)e["params"]["soft_productversion"]);

                var next = JObject.Parse(second.Body)["events"][0];
                Assert.Equal("AppStart", (string)next["params"]["ea"]);
            }
        }
    }
}
