namespace Resource.Utilities
{
    /// <summary>
    /// 支持的语言
    /// </summary>
    public enum LanguageType
    {
        /// <summary>
        /// 英语
        /// </summary>
        en,

        /// <summary>
        /// 法语
        /// </summary>
        fr,

        /// <summary>
        /// 德语
        /// </summary>
        de,

        /// <summary>
        /// 西班牙语
        /// </summary>
        es,

        /// <summary>
        /// 阿拉伯语
        /// </summary>
        ar,

        /// <summary>
        /// 简体中文
        /// </summary>
        zh,

        /// <summary>
        /// 日语
        /// </summary>
        ja,

        /// <summary>
        /// 意大利语
        /// </summary>
        it,

        /// <summary>
        /// 葡萄牙语
        /// </summary>
        pt,

        /// <summary>
        /// 韩语
        /// </summary>
        kr,

        /// <summary>
        /// 繁体中文
        /// </summary>
        tw,

        /// <summary>
        /// 荷兰语
        /// </summary>
        nl,

        /// <summary>
        /// 土耳其语
        /// </summary>
        tr,

        /// <summary>
        /// Russian (no pack ships for it).
        /// </summary>
        ru
    }
}
