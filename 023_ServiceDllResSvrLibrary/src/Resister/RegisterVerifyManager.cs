/*
 * Sends one JSON HTTP request per call and turns the reply into order, product or consume lists.
 * RequestHttpData sets up the client with a timeout, JSON content and accept types, the current
 * culture as Accept-Language and RegisterTools.SoftwareVersion as a Version header, then packs the
 * code and body into a VerifyResult. Each public method treats any code other than the status name
 * "OK" as a failure: it raises ErrorEvent with that VerifyResult and returns an empty list. An
 * empty list can therefore mean failure or no data, and ErrorEvent tells them apart.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Diagnostics;
using Utilities.FileOperation;
using Utilities.Extensions;
using Core.Json;


namespace Service.DllResSvrLibrary.Resister
{
    /// <summary>
    /// 验证结果的管理
    /// </summary>
    public class RegisterVerifyManager
    {
        #region Events

        /// <summary>
        /// Raised on a non-OK reply before the empty list is returned; RegisterManager forwards it
        /// only for activation and bind.
        /// </summary>
        public event Action<VerifyResult> ErrorEvent;

        #endregion

        #region constructor
        public RegisterVerifyManager()
        {
        }
        #endregion

        #region Methods
        /// <summary>
        /// 获取订单信息
        /// </summary>
        /// <returns></returns>
        public System.Collections.Generic.List<OrderInfo> OnlineGetOrderInfo(string url,int timeOut, string method, string data)
        {
            VerifyResult verRe = RequestHttpData(url, timeOut, method, data);

            // HttpStatusCode.OK.ToString() is the text "OK", so the client's code must be that
            // enum name, not "200".
            if (verRe.ResponseCode != System.Net.HttpStatusCode.OK.ToString())
            {
                ErrorEvent?.Invoke(verRe);
                return new System.Collections.Generic.List<OrderInfo>();
            }

            // The activation body is an object wrapping detail and token; only detail is returned.
            return Core.Json.JsonConvert.DeserializeObject<Order>(verRe.Result).detail;
        }

        /// <summary>
        /// 在线获取里面的产品序列信息
        /// </summary>
        public System.Collections.Generic.List<ProductInfo> OnLineBindingOrder(string url, int timeOut, string method, string data)
        {
            System.Collections.Generic.List<ProductInfo> productList = new System.Collections.Generic.List<ProductInfo>();
            VerifyResult verRe = RequestHttpData(url, timeOut, method, data);

            if (verRe.ResponseCode != System.Net.HttpStatusCode.OK.ToString())
            {
                ErrorEvent?.Invoke(verRe);
                return new System.Collections.Generic.List<ProductInfo>();
            }

            // The bind reply is a JSON object whose values are product arrays.
            Dictionary<string, object> jsonDictionary = Core.Json.JsonConvert.DeserializeObject<Dictionary<string, object>>(verRe.Result);

            foreach (var item in jsonDictionary)
            {
                // Each value is turned back into text and parsed as a ProductInfo list, and the
                // lists are appended in key order, e.g. {"a":[p1],"b":[p2,p3]} gives p1, p2, p3.
                System.Collections.Generic.List<ProductInfo> aProductInfo = Core.Json.JsonConvert.DeserializeObject<System.Collections.Generic.List<ProductInfo>>(item.Value.ToString());

                if (aProductInfo != null)
                {
                    productList.AddRange(aProductInfo);
                }
            }
            return productList;
        }
        /// <summary>
        /// 消费结果解析
        /// </summary>
        /// <returns></returns>
        public System.Collections.Generic.List<ConsumeInfo> ConsumeHttpData(string url,int timeOut,string data)
        {
            VerifyResult verRe = RequestHttpData(url, timeOut, "POST", data);
            // Consume and check replies are a bare JSON array of ConsumeInfo; the method is always
            // POST here.
            if (verRe.ResponseCode != System.Net.HttpStatusCode.OK.ToString())
            {
                ErrorEvent?.Invoke(verRe);
                return new System.Collections.Generic.List<ConsumeInfo>();
            }
            //返回成功  取到数据
            return Core.Json.JsonConvert.DeserializeObject<System.Collections.Generic.List<ConsumeInfo>>(verRe.Result);
        }

        #region tools

        /// <summary>
        /// 访问地址
        /// </summary>
        /// <param name="url"></param>
        /// <param name="timeOut"></param>
        /// <param name="requestMethod"></param>
        /// <param name="requestData"></param>
        /// <returns></returns>
        internal VerifyResult RequestHttpData(string url, int timeOut, string requestMethod = "", string requestData = "")
        {
            // ResponseCode starts null and Result starts "-1" until the response fills them.
            VerifyResult verificationResult = new VerifyResult();
            calriVio.HttpLib.HttpReqNetClient httpReqNetClient = null;

            // An empty method uses the client's single-argument constructor and its default
            // method.
            if (string.IsNullOrEmpty(requestMethod))
            {
                httpReqNetClient = new calriVio.HttpLib.HttpReqNetClient(url);
            }
            else
            {
                httpReqNetClient = new calriVio.HttpLib.HttpReqNetClient(url, requestMethod);
            }

            httpReqNetClient.TimeOutSet(timeOut);
            httpReqNetClient.ContentType("application/json");
            httpReqNetClient.AcceptSet("application/json");
            // Sends the current UI culture name so the server can localize its messages.
            httpReqNetClient.AddHead("Accept-Language", Resource.Utilities.LanguageSwitchTool.Instance.GetCurrentCultureName());
            httpReqNetClient.AddHead("Version", RegisterTools.SoftwareVersion);

            calriVio.HttpLib.HttpResponse httpResponse = null;

            // Null and empty data both go out as an empty body.
            if (string.IsNullOrEmpty(requestData))
            {
                httpResponse = httpReqNetClient.GetHttpResponse("");
            }
            else
            {
                httpResponse = httpReqNetClient.GetHttpResponse(requestData);
            }
            if (httpResponse != null)
            {
                verificationResult.ResponseCode = httpResponse.ResponseCode;
                // The body is kept on failure too, so ErrorEvent handlers can read the server's
                // error text; it is also traced.
                if (httpResponse.ResponseCode == HttpStatusCode.OK.ToString())
                {
                    verificationResult.Result = httpResponse.ResponseBody;
                }
                else
                {
                    verificationResult.Result = httpResponse.ResponseBody;
                    Trace.TraceError("RegSvrManager Unknown Error: Type:" + verificationResult.Result +
                                           " === Code:" + verificationResult.ResponseCode +
                                           " === Message:" + verificationResult.Result);
                }
                // Closed only after the code and body have been copied out.
                httpResponse.Close();
            }
            else
            {
                // ResponseCode stays null in this case, so every caller's "OK" check fails and
                // ErrorEvent carries this message.
                verificationResult.Result = "The Response is null,please check the network.";
                Trace.TraceError("RegSvrManager Error: Response is NULL");
            }
            return verificationResult;
        }
        #endregion
        #endregion


    }
}
