/*
 * Root-flow states, plus a state interface that reports its EnumState, switches to another state
 * and runs its command.
 */
namespace Service.Android.Root.StatePattern
{
    public enum EnumState
    {
        ADBOPEN,
        ADBCLOSE,
        ANALYSISDEVICE,
        ADBRESOURCE,
        ADBREALROOT,
        ADBROOTSUCCESS,
        ADBROOTFAILED,
        ADBCHECKROOTRESULT,
        GETROOTSOURCEFROMNETFAILED,
    }
    public interface IState
    {

		EnumState GetStateInfo();
		void ChangeState(IState state);//状态切换
		void DoCmd();//该状态将执行的操作
    }
}
