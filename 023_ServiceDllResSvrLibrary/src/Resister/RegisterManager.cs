/*
 * Builds registration requests for the activation, bind, consume and check endpoints and returns
 * the parsed server replies. Each public call writes email, order ID and the legacy machine code
 * into the shared registedModel, copies that into a PostData, serializes it to JSON with null
 * fields dropped, and hands it to a new RegisterVerifyManager along with a URL built from
 * RegisterTools.Host. Activated and BindAccount relay the verifier's ErrorEvent through this
 * class's own ErrorEvent; consume and Check attach no handler, so their failures appear only as
 * empty lists.
 */
using System;
using System.IO;
using System.Diagnostics;
using Utilities.Plist;
using Utilities.Extensions;

namespace Service.DllResSvrLibrary.Resister
{
    /// <summary>
    /// 注册管理Api类
    /// </summary>
    public class RegisterManager
    {
        #region Fields
        private bool isRegisted = false;           //是否已注册
        /// <summary>
        /// Shared across calls: each CreateParameter or CreateBind overwrites Email, OrderID and
        /// MachineCode, so after a call the model holds the values of that call.
        /// </summary>
        private Model.RegistedModel registedModel = new Model.RegistedModel(); //注册实体
        /// <summary>
        /// Stays null if GetConfigPath fails, which is why VerifyActivated tests for an empty path
        /// before touching the file.
        /// </summary>
        private string configPath;                                    //配置文件路径
        #endregion

        #region Properties

        public bool IsRegisted { get => isRegisted; set => isRegisted = value; }

        #endregion

        #region Events

        /// <summary>
        /// Raised with the verifier's VerifyResult when Activated or BindAccount gets a response
        /// code other than "OK".
        /// </summary>
        public event Action<VerifyResult> ErrorEvent;

        #endregion

        #region Constructor
        public RegisterManager()
        {
            // Resolves the plist path once, so the first read does not need it computed again.
            GetConfigPath();
        }
        #endregion

        #region Methods
        /// <summary>
        /// 检查是否激活
        /// </summary>
        /// <returns></returns>
        public bool VerifyActivated()
        {
            bool result = false;
            // Reads the plist only when the path resolved and the file exists; otherwise result
            // keeps its initial false.
            if (!string.IsNullOrEmpty(configPath) && System.IO.File.Exists(configPath))
            {
                var obj = PListReadWrite.readPlist(configPath) as System.Collections.Generic.Dictionary<string, object>;
                if (obj != null && obj.ContainsKey("Regist"))
                {
                }
            }
            return result;
        }

        /// <summary>
        /// 获取配置文件的保存路径
        /// </summary>
        void GetConfigPath()
        {
            try
            {
                // A failure of the folder lookup is only traced, and the manager is still
                // constructed with no path.
                configPath = Path.Combine(Utilities.AppTool.ApplicationTool.GetAppConfigSaveFolderPath(), "ConfigReg.plist");
            }
            catch (Exception ex)
            {
                Trace.TraceInformation("Get regist config path failed: " + ex.Message);
            }
        }

        /// <summary>
        /// 激活
        /// </summary>
        /// <param name="email"></param>
        /// <param name="orderID"></param>
        /// <returns></returns>
        public System.Collections.Generic.List<OrderInfo> Activated(String email, String orderID)
        {
            var data = CreateParameter(email, orderID);
            string daSta = GetJson(data);
            //跳转活使用Host
            var url = RegisterTools.activiteUrl.Format(RegisterTools.Host);
            var verifyManager = new RegisterVerifyManager();
            verifyManager.ErrorEvent += (VerifyResult arg) =>
            {
                ErrorEvent?.Invoke(arg);
            };
            // Activation allows 60000 ms, six times the 10000 ms used by bind, consume and check.
            return verifyManager.OnlineGetOrderInfo(url, 60000, "POST", daSta);
        }


        /// <summary>
        /// 获取参数
        /// </summary>
        /// <returns></returns>
        String GetJson(PostData data)
        {
            // Null properties are omitted from the JSON, so the activation body carries no
            // featureRegistersId or deviceNumber key because CreateParameter leaves them null.
            return Newtonsoft.Json.JsonConvert.SerializeObject(data, new Newtonsoft.Json.JsonSerializerSettings { NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore });
        }

        /// <summary>
        /// Refreshes registedModel and turns it into a PostData; the initializer assigns
        /// registedModel.Platform, which replaces PostData's "Win" default even when it is null,
        /// and the serializer then drops the field.
        /// </summary>
        PostData CreateParameter(string email, string orderID)
        {
            //填入用户信息
            registedModel.Email = email;
            registedModel.OrderID = orderID;
            // Called with default arguments, so the legacy ID path is used: C: volume serial, then
            // the Windows ProductId, then a stored or new GUID.
            registedModel.MachineCode = RegisterTools.GetInstence().GetComputerCpuID();
            //用于将所有信息转一下
            PostData data = new PostData()
            {
                email = registedModel.Email,
                orderId = registedModel.OrderID,
                clientSideId = registedModel.ClintID,
                platform = registedModel.Platform,
                machineCode = registedModel.MachineCode,
                machineName = System.Environment.UserName
            };

            // Echoes the machine code to the console and to the trace listeners.
            System.Console.WriteLine("Windwo MachineCode:" + data.machineCode);
            Trace.TraceInformation("Windwo MachineCode:" + data.machineCode);
            return data;
        }

        /// <summary>
        /// Binds the registrations named by RegisterIDs to this machine; the reply arrays are
        /// merged into one ProductInfo list by OnLineBindingOrder.
        /// </summary>
        public System.Collections.Generic.List<ProductInfo> BindAccount(String email, String orderID, System.Collections.Generic.List<int> RegisterIDs)
        {
            var data = CreateBind(email, orderID, RegisterIDs);
            string daSta = GetJson(data);
            //绑定活消费使用Host
            var url = RegisterTools.bindUrl.Format(RegisterTools.Host);
            var verifyManager = new RegisterVerifyManager();
            verifyManager.ErrorEvent += (VerifyResult arg) =>
            {
                ErrorEvent?.Invoke(arg);
            };
            return verifyManager.OnLineBindingOrder(url, 10000, "POST", daSta);
        }

        /// <summary>
        /// 消费,用于内购消费
        /// </summary>
        /// <returns></returns>
        public System.Collections.Generic.List<ConsumeInfo> consume(string DeviceID, string email, String orderID, System.Collections.Generic.List<int> RegisterIDs, String DeviceName = "")
        {
            // DeviceID becomes deviceNumber only when it is non-empty. DeviceName defaults to "",
            // which is not null, so a deviceName key is always sent.
            var data = CreateBind(email, orderID, RegisterIDs, DeviceID, DeviceName);
            string daSta = GetJson(data);
            //绑定活消费使用Host
            var url = RegisterTools.ConsumeUrl.Format(RegisterTools.Host);
            var verifyManager = new RegisterVerifyManager();
            // No ErrorEvent handler is attached here, so a non-OK reply yields an empty list and
            // nothing is raised on this manager.
            return verifyManager.ConsumeHttpData(url, 10000, daSta);
        }
        public System.Collections.Generic.List<ConsumeInfo> Check(string DeviceID, string email, String orderID, System.Collections.Generic.List<int> RegisterIDs)
        {
            // Check sends no device name, so deviceName goes out as an empty string; the reply has
            // the same shape as consume.
            var data = CreateBind(email, orderID, RegisterIDs, DeviceID);
            string daSta = GetJson(data);
            //绑定活消费使用Host
            var url = RegisterTools.checkUrl.Format(RegisterTools.Host);
            var verifyManager = new RegisterVerifyManager();
            return verifyManager.ConsumeHttpData(url, 10000, daSta);
        }

        /// <summary>
        /// Same fill as CreateParameter plus the feature register IDs and the device fields used by
        /// bind, consume and check.
        /// </summary>
        PostData CreateBind(string email, string orderID, System.Collections.Generic.List<int> RegisterIDs, string DevieID = "", string DeviceName = "")
        {
            //填入用户信息
            registedModel.Email = email;
            registedModel.OrderID = orderID;
            registedModel.MachineCode = RegisterTools.GetInstence().GetComputerCpuID();
            //用于将所有信息转一下
            PostData data = new PostData()
            {
                email = registedModel.Email,
                orderId = registedModel.OrderID,
                clientSideId = registedModel.ClintID,
                platform = registedModel.Platform,
                machineCode = registedModel.MachineCode,
                machineName = System.Environment.UserName,
                featureRegistersId = RegisterIDs,
                deviceName = DeviceName
            };
            // An empty or missing device ID leaves deviceNumber null, so the JSON body has no
            // deviceNumber key at all.
            if (!string.IsNullOrEmpty(DevieID))
            {
                data.deviceNumber = DevieID;
            }

            return data;
        }

        #endregion
    }

    /// <summary>
    /// Request body; property names are serialized exactly as written, so their casing is the JSON
    /// key casing the server receives.
    /// </summary>
    public class PostData
    {
        public string email { get; set; }
        public string orderId { get; set; }
        public string clientSideId { get; set; }
        public string platform { get; set; } = "Win";
        public string machineCode { get; set; }
        public string machineName { get; set; }
        public string actoin { get; set; }
        public System.Collections.Generic.List<int> featureRegistersId { get; set; }
        public string deviceNumber { get; set; }
        public string deviceName { get; set; }
        public string _sign { get; set; }
    }
}
