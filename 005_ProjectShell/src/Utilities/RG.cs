/*
 * Hooks license checks into the event bus: on first use of Instance it subscribes to two Prism
 * events whose payloads ask for a callback, and answers each with a handler that calls
 * IRegisterService. Verification runs on the caller's thread and returns its result; device
 * commits are handed to FunctionInvoke.InvokeByThread.
 */
using System;
using CommonServiceLocator;
using Module.Base.Activity.Model;
using Prism.Events;
using Project.Events;
using Service.DllResSvrLibrary;
using Utilities.ThreadInvoke;

namespace Project.Shell.Utilities
{
    public class RG
    {
        private static RG _rg;
        /// <summary>
        /// Created on first access without a lock; creating it is what registers the subscriptions.
        /// </summary>
        public static RG Instance
        {
            get
            {
                if (_rg != null)
                {
                    return _rg;
                }
                return _rg = new RG();
            }
        }


        private RG()
        {
            ServiceLocator.Current.GetInstance<IEventAggregator>()
                .GetEvent<CheckRegistedPubSubEvent>()
                .Subscribe(OnCheckRegistedPubSubEvent);
            ServiceLocator.Current.GetInstance<IEventAggregator>()
                .GetEvent<CommitDevicePubSubEvent>()
                .Subscribe(OnCommitDevicePubSubEvent);
        }

        private void OnCommitDevicePubSubEvent(Action<Action<CommitInfo>> obj)
        {
            obj?.Invoke(OnCommit);
        }

        /// <summary>
        /// The payload receives OnCheck and decides when to call it.
        /// </summary>
        private void OnCheckRegistedPubSubEvent(Action<Func<object, VerifyResult>> obj)
        {
            obj(OnCheck);
        }

        private VerifyResult OnCheck(object arg)
        {
            var service = ServiceLocator.Current.GetInstance<IRegisterService>();
            // arg must be a VerifyModel; its device id and feature go straight to VerifyOrder.
            var mModel = arg as VerifyModel;
            return service.VerifyOrder(mModel.DeviceID, mModel.Feature);
        }

        private void OnCommit(object arg)
        {
            // The commit is handed to another thread, so OnCommit returns before ComsumeDevice
            // finishes.
            FunctionInvoke.InvokeByThread(() =>
                 {
                     var service = ServiceLocator.Current.GetInstance<IRegisterService>();
                     var model = arg as CommitInfo;
                     service.ComsumeDevice(model.DeviceNumber, model.DeviceName, model.featureCode);
                 }
            );
        }
    }
}
