using Core.Tracing;
using Core.Tracing.Enum;
using Core.Tracing.GA4;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Resources.Tests
{
    public class TracingTests
    {
        /// <summary>
        /// The App's start: the first-run event is submitted before SetTraceParameter and waits;
        /// once the parameters are set it goes out with them, and so does the start event.
        /// </summary>
        [Fact]
        public void AppStartEvents_ReachTheAnalyticsEndpoint_WithTheTraceParameters()
        {
            using (var server = new LocalHttpServer(204))
            {
                GA4Service.CollectUrl = server.BaseUrl + "mp/collect";

                TracingUserAction.Instance.SubmitAction(EventCategory.MainWindow, EventAction.FristOpen, EventLabel.Success);
                TracingUserAction.Instance.TrackVersion = "1.0.0";
                TracingUserAction.Instance.TrackSource = "fr_site";
                GA4Service.Instance.SetTraceParameter(TracingUserAction.Instance.TrackVersion, TracingUserAction.Instance.TrackSource, "machine-1");
                TracingUserAction.Instance.SubmitAction(EventCategory.MainWindow, EventAction.AppStart, EventLabel.Success);

                var sent = new[] { server.Next(), server.Next() }.Select(r => (r.Path, Body: JObject.Parse(r.Body))).ToList();

                Assert.All(sent, r => Assert.Equal("/mp/collect", r.Path));
                Assert.All(sent, r => Assert.Equal("machine-1", (string)r.Body["user_id"]));
                var events = sent.Select(r => r.Body["events"].Single()).ToList();
                Assert.All(events, e => Assert.Equal("MainWindow", (string)e["name"]));
                Assert.All(events, e => Assert.Equal("Success", (string)e["params"]["el"]));
                Assert.All(events, e => Assert.Equal("1.0.0", (string)e["params"]["soft_trackversion"]));
                Assert.All(events, e => Assert.Equal("fr_site", (string)e["params"]["soft_productversion"]));
                Assert.Equal(new[] { "AppStart", "FristOpen" }, events.Select(e => (string)e["params"]["ea"]).OrderBy(a => a));
            }
        }
    }
}
