namespace Project.Enums.Control.ConfirmWindow
{
    /// <summary>
    /// Which buttons the confirmation window shows.
    /// </summary>
    public enum ConfirmWindowButtonType
    {
        Cancel,
        Close,
        Confirm,
        CWT_Left,
        Double,
        GoBack,
        Left,
        Middle,
        No,
        OK,
        Ok,
        OK_CANCEL,
        OK_Cancel,
        OkAndCancel,
        OKCancel,
        OkCancel,
        OKCancelButtons,
        SingleGrayLink,
        Sure,
        UpgradeCancel,
        UpgradeNow,
        Yes,
        Yes_No,
        YesAndNo,
        YesNo,
        YesOnly
    }
}
