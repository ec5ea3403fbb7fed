/*
 * Keeps license and order data in a local database file at RegisterTools.conifgpath and answers
 * feature and device checks from it. Activation results from RegisterManager are saved as
 * encrypted MainConfigInfo order rows, and UpdateProduct then maps them, one per fixed feature
 * code, into ProductConifginfo rows. SyncRegisterInfo is the refresh path: it reloads the stored
 * orders, re-activates each one online (or checks them locally when offline), rewrites or deletes
 * rows, and rebuilds the feature rows. VerifyOrder and ComsumeDevice resolve a feature code to its
 * product row, then to the order row with the same product id, before they check or record device
 * use. When the server consumption returns nothing, ComsumeDevice stores the attempt in a
 * CommitDevice table, which the commit methods list, insert and delete. Separately, two encrypted
 * counters in ConfigTool are read and written, clamped to the range 0 to 3.
 */
using Core.Json;
using Service.DllResSvrLibrary.Model;
using Service.DllResSvrLibrary.Resister;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Security.Cryptography;
using Utilities.EncryptAndDecrypt;
using Utilities.Config;
using static Project.DB.Config.ProductConifgDb;
using Project.DB.Config;
using CurrentExpiredFeature = Service.DllResSvrLibrary.Model.CurrentExpiredFeature;
using Project.DB.DataAccessBase.Database;
using Utilities.AES;
using System.Diagnostics;
using Project.DB.Config.Model;

namespace Service.DllResSvrLibrary
{
    /// <summary>
    /// Holds no database handle between calls; each method opens its own ConfigInfoRecordDb or
    /// ProductConifgDb on the same file path, so every call reads the current file contents.
    /// </summary>
    public class RegisterService: IRegisterService
    {
        /// <summary>
        /// Raised only by RegisterManager instances created in ActivateFeature and BindFeature,
        /// which subscribe a forwarder; errors from the RegisterManager instances in the other
        /// methods are not passed on.
        /// </summary>
        public event Action<Resister.VerifyResult> ErrorEvent;
        /// <summary>
        /// Written as the starting value when a counter cannot be parsed, and used as the upper
        /// bound when UpdateUsedTimes clamps a count.
        /// </summary>
        private const int defaultCount = 3;

        public RegisterService()
        {
        }

        /// <summary>
        /// Decrypts the List10 and List11 values under the Safety node and parses them as integers.
        /// A value that does not parse is replaced by 3, and the encrypted "3" is written back, so
        /// the next read parses. Returns the List10 value first and the List11 value second.
        /// </summary>
        public (int upgradeOSCount, int cleanCount) ReadUsedTimes()
        {
            var config = ConfigTool.Instance;
            var upgradeos = BaseAES.DecryptData(config.GetValueOfSecondNode<string>(CRootKey.Safety, CSecondNodeKey.List10));
            var clean = BaseAES.DecryptData(config.GetValueOfSecondNode<string>(CRootKey.Safety, CSecondNodeKey.List11));
            var i = 0;

            // Each branch below adds its key, so both keys are always present and the 0 fallbacks
            // at the end are never reached.
            Dictionary<string, int> map = new Dictionary<string, int>();

            if (Int32.TryParse(upgradeos, out i)) { map.Add("upgradeos", i); }
            else
            {
                map.Add("upgradeos", defaultCount);
                config.SetValueOfSecondNode(CRootKey.Safety, CSecondNodeKey.List10, BaseAES.EncryptData(defaultCount.ToString()));
            }

            if (Int32.TryParse(clean, out i)) { map.Add("clean", i); }
            else
            {
                map.Add("clean", defaultCount);
                config.SetValueOfSecondNode(CRootKey.Safety, CSecondNodeKey.List11, BaseAES.EncryptData(defaultCount.ToString()));
            }

            var throughOut = map.ContainsKey("upgradeos") ? map["upgradeos"] : 0;
            var backUp = map.ContainsKey("clean") ? map["clean"] : 0;
            return (throughOut, backUp);
        }

        /// <summary>
        /// The count is clamped before it is stored, so 5 is stored as 3 and -2 as 0. Any key other
        /// than exactly "upgradeos" writes to List11.
        /// </summary>
        public void UpdateUsedTimes(string key,int count)
        {
            count = Math.Min(defaultCount, Math.Max(0, count));

            var config = ConfigTool.Instance;
            if (key == "upgradeos") { config.SetValueOfSecondNode(CRootKey.Safety, CSecondNodeKey.List10, BaseAES.EncryptData(count.ToString())); }
            else { config.SetValueOfSecondNode(CRootKey.Safety, CSecondNodeKey.List11, BaseAES.EncryptData(count.ToString())); }
        }

        /// <summary>
        /// Returns false without touching the server when the file, the MainConfigInfo table or any
        /// stored row is missing. Otherwise the result comes from OnlineCheck when a connection is
        /// detected, and from LocalCheck when it is not. The optional callback runs after either
        /// check and receives the expired features.
        /// </summary>
        public bool SyncRegisterInfo(Action<List<CurrentExpiredFeature>> callback = null)
        {
            //Verifi the database table
            bool ret = false;

            //IExsitconfigfile
            if (!IsExistCongfigfile())
            {
                return false;
            }

            RegisterManager activation = new RegisterManager();
            var exist = GetAllOrderInfo();
            if (!exist.Any())
            {
                Trace.TraceInformation("Local RegisterDB Table is not date!");
                return false;
            }


            // Keeps the first row for each ProductID. For example, rows with product ids 7, 7, 9
            // reduce to the first 7 and the 9, so the online path sends one request per product.
            List<OrderInfomation> DbOrder = new List<OrderInfomation>();
            //去除已激活的重复信息，除去License&密钥不同，生成的序列号为新的注册码，功能授权码相同的情况的情况
            foreach (var item in exist)
            {
                if(!DbOrder.Any(j=>j.ProductID == item.ProductID))
                {
                    DbOrder.Add(item); 
                }             
            }

            // Only the online path uses the deduplicated list; the offline path gets every stored
            // row.
            if (RegisterTools.GetInstence().VerifyInternetConnected())
            {
                ret = OnlineCheck(activation, DbOrder);
            }
            else
            {
                ret = LocalCheck(exist);           
            }

            // Runs after the rows and feature table are refreshed, so IsExpiration reads the
            // updated state.
            if (callback != null)
            {
                IsExpiration(callback);
            }

            return ret;
        }

        /// <summary>
        /// Looks only at whether the encrypted OrderID and Email columns are non-empty. Nothing is
        /// decrypted and expiry is not checked, so any row with both values counts as valid
        /// offline.
        /// </summary>
        private static bool LocalCheck(List<OrderInfomation> DbOrder)
        {
            if(DbOrder.Count == 0) { return false; }
            return DbOrder.Any(j => !string.IsNullOrEmpty(j.OrderID) && !string.IsNullOrEmpty(j.Email));
        }

        /// <summary>
        /// Decrypts each row's email and order id and asks the server for that order's current
        /// products. A non-empty answer rewrites the local rows through UpdateLocalConfig. An empty
        /// answer deletes both the product rows and the order rows that match the stored encrypted
        /// order id. The method returns true whenever the input list is non-empty, whatever the
        /// server answered.
        /// </summary>
        private bool OnlineCheck(RegisterManager registerManager, List<OrderInfomation> exist)
        {
            List<string> areadyRequest = new List<string>();
            foreach (var item in exist)
            {
                if (item == null) continue;
                string currentEmail = AESManage.AESDecrypt(item.Email, false);
                string currentOrderID = AESManage.AESDecrypt(item.OrderID, false);

                // Skips a null order id, and also skips an order id already sent in this pass, so
                // several product rows that share one order cause only one server request.
                if (!CheckAreadyRequest(areadyRequest, currentOrderID)) continue;
                AddRequestToAreadyRequest(areadyRequest, currentOrderID);

                //update local
                List<OrderInfo> newbind = registerManager.Activated(currentEmail, currentOrderID);
                if (newbind.Any())
                {
                    UpdateLocalConfig(newbind, item);
                }
                else
                {
                    // Deletion uses item.OrderID still in encrypted form, because the tables store
                    // order ids encrypted.
                    var dbManager = new ConfigInfoRecordDb(RegisterTools.conifgpath);

                    if (dbManager.CheckTable(typeof(ProductConifginfo)))
                    {
                        dbManager.DeleteProductTable(item.OrderID);
                    }
                    if (dbManager.CheckTable(typeof(MainConfigInfo)))
                    {
                        dbManager.RemoveOrderInfo(item.OrderID);
                    }

                }
            }

            // Runs once after every order is processed, so the feature table is rebuilt from the
            // rows written above.
            UpdateProduct();

            return exist.Count != 0;
        }

        /// <summary>
        /// Wraps plaintext credentials in an OrderInfomation with encrypted Email and OrderID and
        /// with RegisterInfo built from email + order id + order id. The supplied server result is
        /// then written to the local order rows without a new server call.
        /// </summary>
        public void SyncSingleOrder(List<OrderInfo> orderInfo, string email, string Orderid)
        {
            RegisterManager activation = new RegisterManager();
            OrderInfomation c = new OrderInfomation();
            c.Email = email.AESEncrypt();
            c.OrderID = Orderid.AESEncrypt();
            c.RegisterInfo = (email + Orderid + Orderid).AESEncrypt();

            UpdateLocalConfig(orderInfo, c);
        }
        /// <summary>
        /// To All modle to Update Product DB.(Json => consist)
        /// </summary>
        private void UpdateProduct()
        {
            // Rebuilds the feature table from the current order rows. For each code, an existing
            // product row is refreshed or deleted, and a missing one is inserted from a suitable
            // order.
            List<OrderInfomation> orderlist = GetAllOrderInfo();

            ProductConifgDb productManager = new ProductConifgDb(RegisterTools.conifgpath);
            List<ProductConifginfo> product = productManager.GetConfigInfo();

            List<MainConfigInfo> mian = new List<MainConfigInfo>();

            // The codes are handled in this list order, one pass each.
            List<string> all = new List<string>() { "35-001", "35-002", "35-003", "35-004", "35-005", "35-006", "35-007", "35-008" };

            all.ForEach(i =>
            {

                // A product row already exists for this code, so only the first such row is
                // refreshed.
                if (product.Select(j => j.CurrentFeatrue).Contains(i))
                {
                    //else update order info.
                    ProductConifginfo buff = product.First(j => j.CurrentFeatrue == i);

                    // First requires an order row with the product row's productID; without one it
                    // throws. When that order is not bound, the product row is left unchanged.
                    if (orderlist.First(j=>j.ProductID == buff.productID).hadBindCode)
                    {
                        // Only rows of the same product that still list this code count. If none
                        // remain, the product row is deleted below.
                        var vaild = orderlist.Where(p => p.Features.Contains(i) && p.ProductID == buff.productID);
                        var other = vaild?.FirstOrDefault();
                        if(other!=null)
                        {
                            ProductConifginfo update = new ProductConifginfo();
                            update.productID = other.ProductID;
                            update.CurrentFeatrue = i;
                            update.OrderID = other.OrderID;
                            // The order's error is copied into Limit, and an error equal to
                            // "expire" also replaces the expiry time with the literal "expire".
                            update.Limit = other.error;
                            if("expire".Equals(other.error))
                            {
                                update.ExpriedTime = "expire";
                            }
                            else
                            {
                                update.ExpriedTime = other.OverTime;
                            }
                            // Because vaild is filtered to one product id, this is true only when
                            // several order rows share that product id and list this code.
                            update.iSexistOther = vaild.Count() > 1; 
                            productManager.UpdateOrderInfo(update);
                        }
                        else
                        {
                            productManager.DeleteProduct(buff.productID);
                        }
                    }
                }
                else
                {
                    // No product row exists yet, so a new one is inserted only from an order that
                    // lists the code, has no error and is bound.
                    var vaild = orderlist.Where(p => p.Features.Contains(i) && string.IsNullOrEmpty(p.error) && p.hadBindCode);
                    var other = vaild?.FirstOrDefault();
                    if (other != null)
                    {
                        ProductConifginfo update = new ProductConifginfo();
                        update.productID = other.ProductID;
                        update.CurrentFeatrue = i;
                        update.OrderID = other.OrderID;
                        // A null or empty OverTime is stored as an empty string.
                        update.ExpriedTime = string.IsNullOrEmpty(other.OverTime) ? "" : other.OverTime;
                        update.iSexistOther = vaild.Count() > 1;
                        productManager.InsertOrderInfo(update);
                        //insert other order info.
                    }
                }
            });
        }

        private void AddRequestToAreadyRequest(List<string> areadyRequest, string order)
        {
            areadyRequest.Add(order);
        }


        /// <summary>
        /// Returns true when the order id is new to this pass and false for null or already-seen
        /// ids, so callers skip when this is false.
        /// </summary>
        private bool CheckAreadyRequest(List<string> areadyRequest, string order)
        {
            if (order == null) return false;
            return !areadyRequest.Contains(order);
        }
        /// <summary>
        /// ActivateFeature And Json
        /// Activate注册账号,RegisterInfo
        /// </summary>
        public List<OrderInfo> ActivateFeature(string email, string orderid) //Import Orderd table...
        {
            // Creates the MainConfigInfo table first, even when the inputs turn out to be empty.
            // Empty email or order id returns an empty list without contacting the server. A
            // non-empty server result is saved as new order rows, but the feature table is not
            // rebuilt here.
            ConfigInfoRecordDb conifgManager = new ConfigInfoRecordDb(RegisterTools.conifgpath);
            if (!conifgManager.CheckTable(typeof(MainConfigInfo)))
            {
                conifgManager.CreateTable(false, 0, typeof(MainConfigInfo));
            }

            RegisterManager activation = new RegisterManager();
            // Forwards RegisterManager errors to this class's ErrorEvent so callers see activation
            // failures.
            activation.ErrorEvent += new Action<Resister.VerifyResult>(arg => ErrorEvent?.Invoke(arg));

            if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(orderid))
            {
               return new List<OrderInfo>();
            }

            List<OrderInfo> orderInfos = activation.Activated(email, orderid);
            if (!orderInfos.Any()) return orderInfos;
            SaveOrder(email, orderid, conifgManager, orderInfos);

            return orderInfos;
        }

        /// <summary>
        /// Inserts one row per non-null OrderInfo, always with the same encrypted email and order
        /// id. register_info encrypts email + order id + product id; for example "a@b", "X1" and 42
        /// give the plaintext "a@bX142".
        /// </summary>
        private void SaveOrder(string email, string orderid, ConfigInfoRecordDb configInfoRecordDb, List<OrderInfo> order)
        {
            var emailEncrypt = AESManage.AESEncrypt(email, false);
            var orderEncrypt = AESManage.AESEncrypt(orderid, false);

            foreach (OrderInfo i in order)
            {
                if (i != null)
                {
                    //Insert
                    var registerInfoEncrypt = AESManage.AESEncrypt(email + orderid + i.id.ToString(), false);

                    MainConfigInfo modelinfo = new MainConfigInfo();

                    modelinfo.id = i.id;
                    modelinfo.register_info = registerInfoEncrypt;
                    modelinfo.Order_Id = orderEncrypt;
                    modelinfo.Email = emailEncrypt;
                    modelinfo.feature_id = i.feature_id;
                    modelinfo.max_bind = i.max_bind;
                    modelinfo.max_used = i.max_used;
                    modelinfo.expiration_at = i.expiration_at;
                    modelinfo.status = i.status;
                    modelinfo.limitFeature = i.limitFeature;
                    modelinfo.plan_type = i.plan_type;
                    modelinfo.created_at = i.created_at;
                    modelinfo.updated_at = i.updated_at;
                    string feature = "";
                    // Joins with a leading separator, so ["f1","f2"] becomes ":f1:f2".
                    // GetAllOrderInfo drops empty segments when it splits, so this form reads back
                    // as the same list.
                    i.feature.ForEach(p => feature = feature + ":" + p);
                    modelinfo.feature = feature;
                    modelinfo.alreadyBindCount = i.alreadyBindCount;
                    modelinfo.hasBindCode = i.hasBindCode;
                    string devices = "";
                    i.used_device.ForEach(p => devices = devices + ":" + p);
                    modelinfo.used_device = devices;
                    modelinfo.error = i.error;
                    configInfoRecordDb.InsertOrderInfo(modelinfo);

                }
            }

        }
        
        /// <summary>
        /// Returns an empty list when the MainConfigInfo table is missing; otherwise it maps every
        /// stored row into an OrderInfomation. Email and OrderID stay encrypted in the result.
        /// </summary>
        public List<OrderInfomation> GetAllOrderInfo()
        {
            var dbManager = new ConfigInfoRecordDb(RegisterTools.conifgpath);
            if (!dbManager.CheckTable(typeof(MainConfigInfo)))
            {
                Trace.TraceInformation("table name <MainConfigInfo> is nor exists");
                return new List<OrderInfomation>();
            }
            List<MainConfigInfo> config = dbManager.GetConfigInfo();
            List<OrderInfomation> orderInfomations = new List<OrderInfomation>();
            try
            {
                // If mapping throws part-way, the error is logged and the rows mapped so far are
                // returned.
                config.ForEach(i =>
                {
                    // hadBindCode is true only for the exact string "true", so "True" maps to
                    // false. Features is null when the column is null, and userDevice is null when
                    // the column is empty.
                    OrderInfomation modelinfo = new OrderInfomation()
                    {
                        ProductID = i.id,
                        RegisterInfo = i.register_info,
                        OrderID = i.Order_Id,
                        Email = i.Email,
                        Features = i.feature?.Split(':').ToList()?.Where(j => !string.IsNullOrEmpty(j))?.ToList() ?? null,
                        OverTime = i.expiration_at,
                        Max_Bind_Limited = i.max_bind,
                        Max_used_Limited = i.max_used,
                        plan_type = i.plan_type,
                        error = i.error,
                        hadBindCode = i.hasBindCode=="true" ? true : false,
                        alreadyBindCount = i.alreadyBindCount,
                        userDevice = string.IsNullOrEmpty(i.used_device) ? null : i.used_device.Split(':').ToList().Where(j => !string.IsNullOrEmpty(j)).ToList(),
                        created_at = i.created_at,
                        updated_at = i.updated_at,
                        LimitFeature = i.limitFeature,
                    };
                    orderInfomations.Add(modelinfo);
                });
            }
            catch (Exception ex)
            {
                Trace.TraceError("Get Activated faile:"+ex.Message);
            }

            return orderInfomations;

        }

        /// <summary>
        /// Loads all order rows once, then updates each incoming OrderInfo whose id already exists
        /// and inserts the rest. Email, OrderID and RegisterInfo always come from the order
        /// argument, so callers must pass them already encrypted.
        /// </summary>
        private void UpdateLocalConfig(List<OrderInfo> orderInfos, OrderInfomation order)
        {
            var dbManager = new ConfigInfoRecordDb(RegisterTools.conifgpath);
            List<MainConfigInfo> orders = dbManager.GetConfigInfo();

            var orderLocal = order.RegisterInfo;//RegisterInfo
            orderInfos.ForEach(i =>
            {
                if (i != null)
                {

                    // The update branch does not set plan_type, created_at or updated_at, while
                    // the insert branch does.
                    if (orders.Where(j => j.id == i.id).Any())
                    {
                        //if exist. update
                        //if orderinfo chanage. update local config file
                        MainConfigInfo modelinfo = new MainConfigInfo();

                        modelinfo.id = i.id;
                        modelinfo.register_info = order.RegisterInfo;
                        modelinfo.Order_Id = order.OrderID;
                        modelinfo.Email = order.Email;
                        modelinfo.expiration_at = i.expiration_at;
                        modelinfo.feature_id = i.feature_id;
                        modelinfo.register_id = i.register_id;
                        modelinfo.max_bind = i.max_bind;
                        modelinfo.max_used = i.max_used;
                        modelinfo.status = i.status;
                        modelinfo.alreadyBindCount = i.alreadyBindCount;
                        modelinfo.hasBindCode = i.hasBindCode;
                        string devices = "";
                        // Joins with a trailing separator, for example "d1:d2:", unlike
                        // SaveOrder's leading one; both read back the same because empty segments
                        // are dropped.
                        i.used_device.ForEach(p => devices = devices + p + ":");
                        modelinfo.used_device = devices;
                        string feature = "";
                        i.feature.ForEach(p => feature = feature + p + ":");
                        modelinfo.feature = feature;
                        modelinfo.error = i.error;
                        modelinfo.limitFeature = i.limitFeature;

                        dbManager.UpdateOrderColumeInfo(modelinfo);
                    }
                    else
                    {
                        MainConfigInfo modelinfo = new MainConfigInfo();

                        modelinfo.id = i.id;
                        modelinfo.register_info = order.RegisterInfo;
                        modelinfo.Order_Id = order.OrderID;
                        modelinfo.Email = order.Email;
                        modelinfo.feature_id = i.feature_id;
                        modelinfo.max_bind = i.max_bind;
                        modelinfo.max_used = i.max_used;
                        modelinfo.expiration_at = i.expiration_at;
                        modelinfo.status = i.status;
                        modelinfo.plan_type = i.plan_type;
                        modelinfo.register_id = i.register_id;
                        modelinfo.created_at = i.created_at;
                        modelinfo.updated_at = i.updated_at;
                        string feature = "";
                        i.feature.ForEach(p => feature = feature + p + ":");
                        modelinfo.feature = feature;
                        modelinfo.alreadyBindCount = i.alreadyBindCount;
                        modelinfo.hasBindCode = i.hasBindCode;
                        string devices = "";
                        i.used_device.ForEach(p => devices = devices + p + ":");
                        modelinfo.used_device = devices;
                        modelinfo.error = i.error;
                        modelinfo.limitFeature = i.limitFeature;
                        dbManager.InsertOrderInfo(modelinfo);
                    }
                }
            });
            // Only makes sure the product table exists; its rows are filled by UpdateProduct or
            // BindFeature.
            ProductConifgDb productConife = new ProductConifgDb(RegisterTools.conifgpath);
            if (!productConife.CheckTable(typeof(ProductConifginfo)))
            {
                productConife.CreateTable(false, 0, typeof(ProductConifginfo));
            }
            return;
        }

        /// <summary>
        /// Takes a plaintext order id and encrypts it to match the stored form. All order rows for
        /// it are removed inside a transaction, and if any were removed its product rows are
        /// deleted too. The transaction commits only when the count is positive. The return value
        /// is the number of order rows removed, or 0 when none matched or the removal threw.
        /// </summary>
        public int RemoveOrderInfo(string OrderID)
        {
            int count = 0;
            var dbManager = new ConfigInfoRecordDb(RegisterTools.conifgpath);
            ((DbContext)dbManager).BeginTran();
            try
            {

                var encryptOrder = OrderID.AESEncrypt();
                count = dbManager.RemoveOrderInfo(encryptOrder);
                if (count > 0)
                {
                    ProductConifgDb productConifg = new ProductConifgDb(RegisterTools.conifgpath);
                    dbManager.DeleteProductTable(encryptOrder);
                }
            }
            catch (Exception err)
            {
                Trace.TraceError("Delete Order Or Feature failed,please check reason :" + err.Message);
                ((DbContext)dbManager).RollBackTrans();
            }

            if (count > 0)
            {
                ((DbContext)dbManager).CommitTran();
            }
            else
            {
                ((DbContext)dbManager).RollBackTrans();
            }


            return count;
        }

        /// <summary>
        /// Returns false when the file is absent or lacks the MainConfigInfo table, so
        /// SyncRegisterInfo stops before opening any order data.
        /// </summary>
        private bool IsExistCongfigfile()
        {

            if (!File.Exists(RegisterTools.conifgpath))
            {
                Trace.TraceInformation($"User doesn't Register!,{RegisterTools.conifgpath} is doesn't exist");
                return false;
            }
            var dbManager = new ConfigInfoRecordDb(RegisterTools.conifgpath);
            return dbManager.CheckTable(typeof(MainConfigInfo));
        }


        /// <summary>
        /// Builds the expired-feature list passed to the callback. It returns without calling back
        /// when the product table is missing.
        /// </summary>
        private void IsExpiration(Action<List<CurrentExpiredFeature>> callback)
        {
            List<CurrentExpiredFeature> currentExpiredFeatures = new List<CurrentExpiredFeature>();

            var dbManager = new ProductConifgDb(RegisterTools.conifgpath);
            if (!dbManager.CheckTable(typeof(ProductConifginfo))) return;
            List<OrderInfomation> orderinfoList = GetAllOrderInfo();
            List<ProductConifginfo> buffList = dbManager.GetConfigInfo();
            foreach (var item in buffList)
            {
                var current = orderinfoList.FirstOrDefault(j => j.ProductID == item.productID);
                if (current == null) return;
                // Only an order whose error is exactly "expire" is reported. The OrderID is
                // decrypted for the caller, and isExitsOtherOrder is true when some order row of a
                // different product lists the same feature.
                if ("expire".Equals(current.error))
                {
                    var other = orderinfoList.Where(j => j.ProductID != item.productID);
                    currentExpiredFeatures.Add(new CurrentExpiredFeature()
                    {
                        FeatureName = item.CurrentFeatrue,
                        LimitStr = item.Limit,
                        OrderID = item.OrderID.AESDecrypt(),
                        ProductID = item.productID,
                        isExitsOtherOrder = other.Any(j => j.Features.Contains(item.CurrentFeatrue)),
                    });
                }
            }

            if (callback != null)
            {
                callback.Invoke(currentExpiredFeatures);
            }
             return;
        }
        /// <summary>
        /// BindAccount绑定License
        /// </summary>
        public List<ProductConifginfo> BindFeature(string email, string orderid, ref List<int> productID)
        {

            // productid is then set to the caller's list, so the Clear and Add calls below rewrite
            // the caller's list in place. On return it holds the product ids the server returned.
            List<int> productid = new List<int>();
            productid = productID;
            List<ProductConifginfo> productConifginfos = new List<ProductConifginfo>();
            RegisterManager activation = new RegisterManager();
            activation.ErrorEvent += new Action<Resister.VerifyResult>(RegisterManager_ErrorEvent);
            List<ProductInfo> products = activation.BindAccount(email, orderid, productid);
            productid.Clear();
            products.ForEach(j => { productid.Add(j.id); });
            productID = productid;
            ProductConifgDb dbman = new ProductConifgDb(RegisterTools.conifgpath);
            // Creates the product table if needed before inserting into it.
            if (!dbman.CheckTable(typeof(ProductConifginfo)))
            {
                dbman.CreateTable(false, 0, typeof(ProductConifginfo));
            }
            if (products.Any())
            {
                // Builds one entry per fixed code. A code no returned product covers adds null, so
                // the returned list always has eight entries, some possibly null.
                var PDFCode = CeateProductModel(products, "35-001", orderid);
                productConifginfos.Add(PDFCode);
                var WORDCode = CeateProductModel(products, "35-002", orderid);
                productConifginfos.Add(WORDCode);
                var SEALCode = CeateProductModel(products, "35-003", orderid);
                productConifginfos.Add(SEALCode);
                var OCRCode = CeateProductModel(products, "35-004", orderid);
                productConifginfos.Add(OCRCode);
                var ClassificationCode = CeateProductModel(products, "35-005", orderid);
                productConifginfos.Add(ClassificationCode);
                var AIPECode = CeateProductModel(products, "35-008", orderid);
                productConifginfos.Add(AIPECode);
                var FIELDCode = CeateProductModel(products, "35-006", orderid);
                productConifginfos.Add(FIELDCode);
                var DevelopementCode = CeateProductModel(products, "35-007", orderid);
                productConifginfos.Add(DevelopementCode);

                // Stores only entries whose Limit, which holds the product's error, is empty, so
                // products reporting an error are returned but not saved.
                productConifginfos.ForEach(i => { if(i!=null && string.IsNullOrEmpty(i.Limit)) dbman.InsertOrderInfo(i); });
                 
            }
            return productConifginfos;
        }

        private void RegisterManager_ErrorEvent(Resister.VerifyResult obj)
        {
            ErrorEvent?.Invoke(obj);
        }

        /// <summary>
        /// Returns an empty list when the file or the product table is missing. OrderID stays
        /// encrypted here, unlike in IsExpiration.
        /// </summary>
        public List<CurrentExpiredFeature> GetAllProduct()
        {
            List<CurrentExpiredFeature> currentExpireds = new List<CurrentExpiredFeature>();
            if (!File.Exists(RegisterTools.conifgpath))
            {
                return currentExpireds;
            }
            var dbman = new ProductConifgDb(RegisterTools.conifgpath);
            
            if (!dbman.CheckTable(typeof(ProductConifginfo)))
            {
                return new List<CurrentExpiredFeature>();
            }
            List<ProductConifginfo> productConifgs = dbman.GetConfigInfo();

            productConifgs.ForEach(i =>
            {
                currentExpireds.Add(new CurrentExpiredFeature()
                {
                    FeatureName = i.CurrentFeatrue,
                    LimitStr = i.Limit,
                    OrderID = i.OrderID,
                    ProductID = i.productID,
                    ExpiredTime = i.ExpriedTime,
                    isExitsOtherOrder = i.iSexistOther
                });
            });

            return currentExpireds;
        }

        /// <summary>
        /// Requires a product row for the feature code and an order row for its product id; if
        /// either is missing the next lines throw NullReferenceException. The stored credentials
        /// are decrypted and one product id is consumed on the server for the device.
        /// </summary>
        public void ComsumeDevice(string deviceNumber, string DeviceName, string featurCode)
        {
            var product = GetProductInfo(featurCode);
            var orderinfo = GetAllOrderInfo().FirstOrDefault(j => j.ProductID == product.productID);
            var email = orderinfo.Email.AESDecrypt();
            var orderID = orderinfo.OrderID.AESDecrypt();

            List<int> productIDs = new List<int>();
            productIDs.Add(product.productID);
            RegisterManager activation = new RegisterManager();
            var consume = activation.consume(deviceNumber,email, orderID, productIDs,DeviceName);
            // A non-empty server result triggers a full SyncRegisterInfo, with no callback, to
            // pull the new device usage into the local rows.
            if (consume.Any())
            {
                ConfigInfoRecordDb conifgManager = new ConfigInfoRecordDb(RegisterTools.conifgpath);
                SyncRegisterInfo();
            }
            else
            {
                // An empty result is recorded in CommitDevice with plaintext email and order id
                // and the product ids as JSON, for example "[42]". Insert errors are logged and
                // rethrown.
                try
                {

                    ConfigInfoRecordDb conifgManager = new ConfigInfoRecordDb(RegisterTools.conifgpath);
                    if (!conifgManager.CheckTable(typeof(CommitDevice)))
                    {
                        conifgManager.CreateTable(false, 0, typeof(CommitDevice));
                    }
                    CommitDevice commitTable = new CommitDevice();
                    commitTable.deviceNumber = deviceNumber;
                    commitTable.Email = email;
                    commitTable.OrderID = orderID;
                    commitTable.registerID = JsonConvert.SerializeObject(productIDs);
                    int count = conifgManager.InsertCommitTable(commitTable);
                    if (count ==0)
                    {
                        Trace.TraceError("The User Consume device commit failed,and Record to DB failed!");
                    }
                }
                catch (Exception)
                {
                    Trace.TraceError("The User Consume device commit failed,and Record to DB failed!");
                    throw;
                }
            }
        }


        /// <summary>
        /// Sends the consumption straight to the server with the caller's plaintext values and
        /// returns how many results came back; local tables are not changed.
        /// </summary>
        public int ConsumLocalRecoredDevice(string email, string Orderid,string deviceNumber,List<int> registerList,string DeviceName)
        {
            RegisterManager activation = new RegisterManager();
            var consume = activation.consume(deviceNumber, email, Orderid, registerList, DeviceName);
            return consume.Count;

        }

        /// <summary>
        /// Chooses the first product whose feature list contains the code, or returns null when
        /// none does. Its order id is stored encrypted. For example, products 5 and 8 that both
        /// list the code give productID 5 and iSexistOther true.
        /// </summary>
        private ProductConifginfo CeateProductModel(List<ProductInfo> productInfo,string Code,string orderID)
        {
            var orderInfos = productInfo.Where(j => j.feature.Contains(Code));
            var pdfProduct = orderInfos.FirstOrDefault();
            if (pdfProduct == null) return null;
            var otherorder = productInfo.Where(j => j.feature.Contains(Code));
            return new ProductConifginfo()
            {
                CurrentFeatrue = Code,
                productID = pdfProduct.id,
                OrderID = orderID.AESEncrypt(),
                ExpriedTime = string.IsNullOrEmpty(pdfProduct.expiration_at) ? "" : pdfProduct.expiration_at,
                Limit = pdfProduct.error,
                iSexistOther = otherorder.Count() > 1,

            };
        }

        /// <summary>
        /// isRegister is false only when no product row exists for the feature code. When the
        /// product's order row is missing, the result returns with isExpired and isDeviceOver left
        /// at their defaults.
        /// </summary>
        public VerifyResult VerifyOrder(string deviceNumber, string featurCode)
        {
            VerifyResult verifyResult = new VerifyResult();

            var productconifg = GetProductInfo(featurCode);
            if(productconifg == null)
            {
                verifyResult.isRegister = false;
                return verifyResult;
            }

            verifyResult.isRegister = true;

            List<OrderInfomation> orderlist = GetAllOrderInfo();
            var currentOrder = orderlist.FirstOrDefault(j => j.ProductID == productconifg.productID);
            if(currentOrder == null)
            {
                Trace.TraceWarning($"order info of <{productconifg.productID}> is null");
                return verifyResult;
            }

            // Expiry is true only for the exact error text "expire".
            verifyResult.isExpired = "expire".Equals(currentOrder.error);
           

            // With no device number there is nothing to count, so the device limit is reported as
            // not reached.
            if (string.IsNullOrEmpty(deviceNumber))
            {
                verifyResult.isDeviceOver = false;
                return verifyResult;
            }

            RegisterManager registerManager = new RegisterManager();

            var email = currentOrder.Email.AESDecrypt();
            var order = currentOrder.OrderID.AESDecrypt();

            List<int> productIDs = new List<int>();
            productIDs.Add(productconifg.productID);

           
            // Checks the first order row of this product that still lists the feature code. If no
            // row lists it, LocalVerifyDeviceCount checks the product's first row instead.
            var valid = orderlist.Where(j => j.ProductID == productconifg.productID).Where(j => j.Features.Contains(featurCode)).ToList();
            var otherDevice = valid.Select(j => j.userDevice).ToList();
            if (valid!=null && valid.Count > 0)
            {
                var temp = valid.FirstOrDefault();
                verifyResult.isDeviceOver = IsDeviceOver(temp.Max_used_Limited, temp.userDevice, deviceNumber);
            }
            else
                verifyResult.isDeviceOver = LocalVerifyDeviceCount(deviceNumber,currentOrder.ProductID);
           
            return verifyResult;
        }

        /// <summary>
        /// A missing order row is treated as over the limit.
        /// </summary>
        private bool LocalVerifyDeviceCount(string deviceNumber, int productID)
        {
           var current = GetAllOrderInfo().FirstOrDefault(j=>j.ProductID==productID);
            if (current == null) return true;
            return IsDeviceOver(current.Max_used_Limited, current.userDevice, deviceNumber);
        }

        /// <summary>
        /// A limit of -1 means unlimited. A null or empty device list, or a device already on the
        /// list, is never over. Otherwise the result is over once the count reaches the limit: with
        /// limit 2, list [A] and new B it is not over (2 &gt; 1), but with [A,B] and new C it is
        /// over.
        /// </summary>
        private bool IsDeviceOver(int maxLimit,List<string> devices,string deviceNumber)
        {

            if(maxLimit == -1)
            {
                return false;
            }
            if(devices == null)
            {
                return false;
            }
            if(devices.Count == 0)
            {
                return false;
            }
            if (devices.Contains(deviceNumber))
            {
                return false;
            }
            if (maxLimit > devices.Count)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns null when the file, the product table or its rows are missing. Otherwise it
        /// returns the first row whose feature code matches exactly.
        /// </summary>
        private ProductConifginfo GetProductInfo(string featurCode)
        {
            if (!File.Exists(RegisterTools.conifgpath)) return null;

            var dbman = new ProductConifgDb(RegisterTools.conifgpath);
            if (!dbman.CheckTable(typeof(ProductConifginfo))) return null;

            var config = dbman.GetConfigInfo();
            if (config == null) return null;

            return config.FirstOrDefault(j => j.CurrentFeatrue == featurCode);
        }


        /// <summary>
        /// Creates the CommitDevice table when it is absent and returns an empty list. Each stored
        /// registerID JSON array is parsed back into a list of ints.
        /// </summary>
        public List<CommitDeviceModel> GetCommitDeviceList()
        {
            List<CommitDeviceModel> commitDeviceModels = new List<CommitDeviceModel>();

            ConfigInfoRecordDb conifgManager = new ConfigInfoRecordDb(RegisterTools.conifgpath);
            if(!conifgManager.CheckTable(typeof(CommitDevice)))
            {
                conifgManager.CreateTable(false, 0, typeof(CommitDevice));
                return commitDeviceModels;
            }

            var devices = conifgManager.GetCommitDevices();
            if (!devices.Any()) return commitDeviceModels;

            devices.ForEach(i =>
            {

                commitDeviceModels.Add(new CommitDeviceModel()
                {
                    id = i.id,
                    deviceNumber = i.deviceNumber,
                    OrderID = i.OrderID,
                    Email = i.Email,
                    deviceName = i.deviceNumber,
                    registerID = JsonConvert.DeserializeObjectList<int>(i.registerID),
                });
            });

            return commitDeviceModels;
        }

        /// <summary>
        /// Unlike ComsumeDevice and GetCommitDeviceList, this does not create the table; when the
        /// table is absent it returns 0 and stores nothing.
        /// </summary>
        public int InsertCommit(CommitDeviceModel commitDevice)
        {
            CommitDevice commit = new CommitDevice();
            commit.Email = commitDevice.Email;
            commit.OrderID = commitDevice.OrderID;
            commit.registerID = JsonConvert.SerializeObject(commitDevice.registerID);
            commit.deviceNumber = commitDevice.deviceNumber;
            commitDevice.deviceName = commitDevice.deviceName;

            ConfigInfoRecordDb conifgManager = new ConfigInfoRecordDb(RegisterTools.conifgpath);
            if (!conifgManager.CheckTable(typeof(CommitDevice)))
            {
                return 0;
            }
            return conifgManager.InsertCommitTable(commit);
        }

        /// <summary>
        /// Passes a CommitDevice with only OrderID set to RemoveCommitTable and returns the count
        /// it reports.
        /// </summary>
        public int DeleteCommitData(CommitDeviceModel commitDevice)
        {
            ConfigInfoRecordDb conifgManager = new ConfigInfoRecordDb(RegisterTools.conifgpath);
            CommitDevice commitTable = new CommitDevice();
            commitTable.OrderID = commitDevice.OrderID;
            commitDevice.Email = commitDevice.Email;
            commitDevice.deviceNumber = commitDevice.deviceNumber;

            return conifgManager.RemoveCommitTable(commitTable);
        }

        /// <summary>
        /// Points the product row for a feature at another stored order row, copying that row's id,
        /// encrypted order id, expiry and error. Both rows must exist, or a null dereference or
        /// First throws. The method returns true only when exactly one row was updated.
        /// </summary>
        public bool UpdatelocalProductConfig(string featrueName,int newProductionID)
        {
            ProductConifginfo productConifg = new ProductConifginfo();
            ProductConifgDb dbManager = new ProductConifgDb(RegisterTools.conifgpath);

            productConifg = dbManager.GetConfigInfo().Where(j => j.CurrentFeatrue == featrueName).FirstOrDefault();

            ConfigInfoRecordDb cManager = new ConfigInfoRecordDb(RegisterTools.conifgpath);
            MainConfigInfo main = cManager.GetConfigInfo(j => j.id == newProductionID).First();
            productConifg.ExpriedTime = main.expiration_at;
            productConifg.productID = main.id;
            productConifg.OrderID = main.Order_Id;
            productConifg.ExpriedTime = main.expiration_at;
            productConifg.Limit = main.error;


            return dbManager.UpdateOrderInfo(productConifg) == 1;
        }

        /// <summary>
        /// Inserts a product row for the feature from the order row of the given product id, which
        /// must exist or First throws. Limit is empty, and iSexistOther is true when another
        /// product's error-free order lists the same feature.
        /// </summary>
        public bool AddRemoveFeature(int productID, string featureCode)
        {
            ProductConifginfo productConifg = new ProductConifginfo();

            ConfigInfoRecordDb cManager = new ConfigInfoRecordDb(RegisterTools.conifgpath);
            var allOrder = GetAllOrderInfo();
            var buff = GetAllOrderInfo().First(j=>j.ProductID == productID);
            ProductConifgDb dbManager = new ProductConifgDb(RegisterTools.conifgpath);
            productConifg.CurrentFeatrue = featureCode;
            productConifg.productID = buff.ProductID;
            productConifg.OrderID = buff.OrderID;
            productConifg.ExpriedTime = buff.OverTime;
            productConifg.Limit = "";
            productConifg.iSexistOther = allOrder.Any(j => j.Features.Contains(featureCode) && j.ProductID != productID && string.IsNullOrEmpty(j.error));

            return dbManager.InsertOrderInfo(productConifg);
        }
    }
}
