using System;
using System.Collections.Generic;
using Project.DB.Config.Model;
using Service.DllResSvrLibrary.Model;

namespace Service.DllResSvrLibrary
{
    /// <summary>
    /// The registration checks and records the program asks for through the container
    /// (RegisterService is the one registered).
    /// </summary>
    public interface IRegisterService
    {
        event Action<Resister.VerifyResult> ErrorEvent;

        (int upgradeOSCount, int cleanCount) ReadUsedTimes();

        void UpdateUsedTimes(string key, int count);

        bool SyncRegisterInfo(Action<List<CurrentExpiredFeature>> callback = null);

        void SyncSingleOrder(List<Resister.OrderInfo> orderInfo, string email, string Orderid);

        List<Resister.OrderInfo> ActivateFeature(string email, string orderid);

        List<OrderInfomation> GetAllOrderInfo();

        int RemoveOrderInfo(string OrderID);

        List<ProductConifginfo> BindFeature(string email, string orderid, ref List<int> productID);

        List<CurrentExpiredFeature> GetAllProduct();

        void ComsumeDevice(string deviceNumber, string DeviceName, string featurCode);

        int ConsumLocalRecoredDevice(string email, string Orderid, string deviceNumber, List<int> registerList, string DeviceName);

        VerifyResult VerifyOrder(string deviceNumber, string featurCode);

        List<CommitDeviceModel> GetCommitDeviceList();

        int InsertCommit(CommitDeviceModel commitDevice);

        int DeleteCommitData(CommitDeviceModel commitDevice);

        bool UpdatelocalProductConfig(string featrueName, int newProductionID);

        bool AddRemoveFeature(int productID, string featureCode);
    }
}
