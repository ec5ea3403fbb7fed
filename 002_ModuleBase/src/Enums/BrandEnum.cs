namespace Module.Base.Enums
{
    public enum BrandEnum
    {
        /// <summary>
        /// Unknown is 0, so an unset brand field reads as Unknown.
        /// </summary>
        Unknown = 0,
        Samsung = 1,
        Huawei = 2,
        Google = 3,    
        Xiaomi = 4,
        OnePlus = 5,
        OPPO = 6,
        Vivo = 7,
        Sony = 8,
        LG = 9,
        Motorola = 10,
        Realme = 11,
        /// <summary>
        /// Other spellings used by callers for the same brands.
        /// </summary>
        SAMSUNG = Samsung,
        Oppo = OPPO,
    }
}
