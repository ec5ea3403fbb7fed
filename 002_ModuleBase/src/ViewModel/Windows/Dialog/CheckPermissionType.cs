namespace Module.Base.ViewModel.Windows.Dialog
{
    /// <summary>
    /// checkPermissionType values of AndroidPermissionParameter that the phone mover names. The
    /// permission dialog checks the helper app's own permissions for values it has no case for,
    /// which these are.
    /// </summary>
    public static class CheckPermissionType
    {
        public const int AndroidShare = 7;
        public const int MessageAndShare = 8;
        public const int ExerciseRing = 9;
    }
}
