using System.Linq;
using Newtonsoft.Json.Linq;
using Service.DllResSvrLibrary;
using Service.DllResSvrLibrary.Resister;
using Tests.Shared;
using Xunit;

namespace Resources.Tests
{
    public class RegistrationTests
    {
        static RegistrationTests()
        {
            WpfTypesForMono.Install();
        }

        /// <summary>
        /// An activation that the registration server refuses stores nothing: no order, no
        /// feature, the check says unregistered and the free uses stay at their limit.
        /// </summary>
        [Fact]
        public void RefusedActivation_LeavesTheProgramUnregisteredAndLimited()
        {
            using (var server = new LocalHttpServer(403))
            {
                RegisterTools.Host = server.BaseUrl;
                var service = new RegisterService();
                Service.DllResSvrLibrary.Resister.VerifyResult error = null;
                service.ErrorEvent += e => error = e;

                var orders = service.ActivateFeature("user@example.com", "ORDER-1");

                var request = server.Next();
                Assert.Equal("/api/v3/activation", request.Path);
                var body = JObject.Parse(request.Body);
                Assert.Equal("user@example.com", (string)body["email"]);
                Assert.Equal("ORDER-1", (string)body["orderId"]);
                Assert.Empty(orders);
                Assert.Equal("Forbidden", error.ResponseCode);
                Assert.Empty(service.GetAllOrderInfo());
                Assert.Empty(service.GetAllProduct());
                Assert.False(service.VerifyOrder("device-1", "35-001").isRegister);
                Assert.Equal((3, 3), service.ReadUsedTimes());
            }
        }
    }
}
