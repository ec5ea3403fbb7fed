namespace Module.Base.Model.Parameter.Dialog
{
    /// <summary>
    /// Base of the parameter objects handed to a dialog window.
    /// </summary>
    public abstract class DialogWindowParameterBase
    {
    }
}
