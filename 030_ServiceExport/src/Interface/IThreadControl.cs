/*
 * Declares ways to skip thread work: plainly, with a callback, per ThreadHandle, or without a
 * request.
 */
using Utilities.ThreadOperation;

namespace Service.Export.Interface
{
    public interface IThreadControl
    {
        void SkipThread();
        void SkipThread(System.Func<bool> callBack);
        void SkipThread(ThreadHandle handleModel, System.Func<bool> callBack = null);
        void SkipThreadWithoutRequest();
    }
}
