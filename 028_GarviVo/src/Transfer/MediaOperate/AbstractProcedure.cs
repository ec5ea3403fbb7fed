/*
 * Runs a device operation in two phases. StartProcedure calls the subclass's InitProcedure on the
 * caller's thread. Only when that returns true does it run DoProcedure on a thread-pool thread
 * through the delegate's BeginInvoke. Subclasses report progress, completion and errors through
 * the protected On*Event methods, which raise the public events on whatever thread calls them, so
 * handlers for events raised from DoProcedure run off the caller's thread. Exceptions from
 * DoProcedure never reach the caller; they become a ProcedureErrorEvent and a log entry.
 */
using GarviVo.Exceptions;
using GarviVo.Parsers.iTunesDB;
using GarviVo.Transfer.MediaTrans;
using System;
using System.Collections.Generic;
using System.Threading;
using ToolsHelper.RegisterInfo;
using ToolsHelper.SysLog;

namespace GarviVo.Transfer.MediaOperate
{
    public abstract class AbstractProcedure : IDisposable
    {
        protected ZenteVan pod;
        private AirSync airsync;
        /// <summary>
        /// Subclasses set this in InitProcedure for empty input and read it in DoProcedure or their
        /// helpers to stop before or between items.
        /// </summary>
        protected bool threadBreak = false;
        /// <summary>
        /// Assigned from inside DoThreadStart, so it stays null until the worker thread has
        /// actually started running.
        /// </summary>
        protected Thread threadHandle = null;
        protected SoftwareInfo software;
        public int currCount = 0;
        public int totalCount = 0;

        public delegate void ProcedureMessageHandler(string messID, params object[] parms);
        public event ProcedureMessageHandler ProcedureMessageEvent;

        public delegate void ProcedureCompeleteHandler(string messID, params object[] parms);
        public event ProcedureCompeleteHandler ProcedureCompeleteEvent;

        public delegate void SingleCompeleteHandler(string messID, params object[] parms);
        public event SingleCompeleteHandler SingleCompeleteEvent;

        public delegate void ProcedureErrorHandler(string messID, params object[] parms);
        public event ProcedureErrorHandler ProcedureErrorEvent;

        public delegate void ProductLimitShowHandle(ZenteVan pod,string shareDialogName);
        public event ProductLimitShowHandle ProductLimitShowEvent;

        public delegate void RemoveCollectionHandle(long TrackDBId);
        public event RemoveCollectionHandle RemoveCollectionEvent;


        public delegate void ThreadProcedureHanlder();

        public AutoResetEvent detailCollectedEvent = new AutoResetEvent(false);
        protected HashSet<MediaType> rebindSet = new HashSet<MediaType>();
        public List<Track> DelTracks = new List<Track>();
        /// <summary>
        /// Start Procedure
        /// </summary>
        public virtual void StartProcedure()
        {
            // Filled before InitProcedure runs, so it is already set in both the init and the
            // worker phase.
            software = SoftwareInfo.getInstence();
            //init procedure
            if (InitProcedure())
            {
                
                ThreadProcedureHanlder thead = new ThreadProcedureHanlder(this.DoThreadStart);
                AsyncCallback ar = new AsyncCallback(this.ProcedureComplete);
                // BeginInvoke queues DoThreadStart on the thread pool and returns at once;
                // ProcedureComplete is the callback that runs after it ends. When InitProcedure
                // returns false nothing is queued and no completion callback follows.
                thead.BeginInvoke(ar, null);
            }
        }

        /// <summary>
        /// Do Proccss thread
        /// </summary>
        private void DoThreadStart()
        {
            threadHandle = Thread.CurrentThread;
            try
            {
                DoProcedure();
            }
            catch (BaseSymeVexLibException tlEx)
            {
                // Library exceptions carry their own message id and parameters, which go to error
                // handlers unchanged; any other exception is reported with a fixed unknown-error
                // id and null parameters.
                OnProcedureErrorEvent(tlEx.MessageId, tlEx.MsgParas);
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", tlEx.StackTrace, tlEx.Message), LogMessager.LogMessageType.Error);
            }
            catch (Exception ex)
            {
                OnProcedureErrorEvent("MSG_SystemError_Unknown_Error", null);
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
        }

        /// <summary>
        /// The ending process after the procedure is finished
        /// </summary>
        /// <param name="ar"></param>
        protected void ProcedureComplete(IAsyncResult ar)
        {
            // The IAsyncResult handed to the callback is a remoting AsyncResult whose
            // AsyncDelegate is the delegate BeginInvoke was called on, and EndInvoke must be
            // called on it to complete the call. Because DoThreadStart catches every Exception,
            // nothing is expected to be rethrown here.
            ThreadProcedureHanlder thead = (ThreadProcedureHanlder)((System.Runtime.Remoting.Messaging.AsyncResult)ar).AsyncDelegate;
            thead.EndInvoke(ar);
            GC.Collect();
        }

        protected abstract bool InitProcedure();

        protected abstract void DoProcedure();

        /// <summary>
        /// onRemoveCollectionEvent
        /// </summary>
        /// <param name="DBId"></param>
        protected virtual void OnRemoveCollectionEvent(long DBId)
        {
            if (RemoveCollectionEvent != null)
            {
                RemoveCollectionEvent(DBId);
            }
        }

        /// <summary>
        /// OnProcedure MessageEvent
        /// </summary>
        /// <param name="messID"></param>
        /// <param name="parms"></param>
        protected virtual void OnProcedureMessageEvent(string messID, params object[] parms)
        {
            // Raises only when a handler is attached. parms is passed on as is, so a caller that
            // writes a lone null, as in OnProcedureMessageEvent(id, null), gives handlers a null
            // array rather than an array holding null.
            if (ProcedureMessageEvent != null)
            {
                ProcedureMessageEvent(messID, parms);
            }
        }

        /// <summary>
        /// OnProcedure CompeleteEvent
        /// </summary>
        /// <param name="messID"></param>
        /// <param name="parms"></param>
        protected virtual void OnProcedureCompeleteEvent(string messID, params object[] parms)
        {
            if (ProcedureCompeleteEvent != null)
            {
                ProcedureCompeleteEvent(messID, parms);
            }
        }

        protected virtual void OnSingleCompeleteEvent(string messID, params object[] parms)
        {
            if (SingleCompeleteEvent != null)
            {
                SingleCompeleteEvent(messID, parms);
            }
        }
        /// <summary>
        /// OnProcedure ErrorEvent
        /// </summary>
        /// <param name="messID"></param>
        /// <param name="parms"></param>
        protected virtual void OnProcedureErrorEvent(string messID, params object[] parms)
        {
            if (ProcedureErrorEvent != null)
            {
                ProcedureErrorEvent(messID, parms);
            }
        }

        /// <summary>
        /// OnProduct Limit Show Event
        /// </summary>
        /// <param name="pod"></param>
        protected virtual void OnProductLimitShowEvent(ZenteVan pod,string shareDialogName)
        {
            if (ProductLimitShowEvent != null)
            {
                ProductLimitShowEvent(pod,shareDialogName);
            }
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            OnDispose();
        }
        /// <summary>
        /// Ends the sync that InitProcedure implementations start with StartSync. Subclasses
        /// keeping their own device field, as DeletePhotos does with _zentevan, leave the base pod
        /// null, so nothing is ended here for them.
        /// </summary>
        protected virtual void OnDispose()
        {
            if (pod != null)
            {
                pod.EndSync();
            }
            GC.Collect();
        }
    }
}
