namespace Module.Base.Model.Parameter.Dialog.Permission
{
    /// <summary>
    /// The checkPermissionType values of AndroidPermissionParameter that callers name.
    /// </summary>
    public enum AndroidPermissionType
    {
        /// <summary>
        /// The helper app's own permissions (media and storage); the permission dialog's 0.
        /// </summary>
        cMediaAndStorage = 0
    }
}
