namespace Project.Events.EnableChanged
{
    /// <summary>
    /// Members use default values 0 and 1, so reordering them changes any stored or compared
    /// numeric value.
    /// </summary>
    public enum EnableChangedType
    {
        /// <summary>
        /// 语言
        /// </summary>
        SwitchLanguage,

        /// <summary>
        /// 激活
        /// </summary>
        ActivationPreference,

        /// <summary>
        /// The navigation bar (published by the complete pages when they show).
        /// </summary>
        NavigationbarEvent
    }
}
