/*
 * Maps an Android brand string to a BrandEnum value, ignoring letter case.
 */
using System;

namespace Module.Base.Tool
{
    public class BrandTool
    {
        public static Enums.BrandEnum GetBrand(string brand)
        {
            // Null or empty input gives Unknown, and so does any brand that no case below handles.
            if (string.IsNullOrEmpty(brand))
            {
                return Enums.BrandEnum.Unknown;
            }

            // Lowercasing first lets 'Samsung' and 'SAMSUNG' both match 'samsung'. 'honor' maps to
            // Huawei and 'sony_ericsson' maps to Sony, so several strings can share one value.
            brand = brand.ToLower();
            switch (brand)
            {
                case "samsung":
                    return Enums.BrandEnum.Samsung;

                case "huawei":
                    return Enums.BrandEnum.Huawei;

                case "honor":
                    return Enums.BrandEnum.Huawei;

                case "google":
                    return Enums.BrandEnum.Google;

                case "xiaomi":
                    return Enums.BrandEnum.Xiaomi;

                case "oneplus":
                    return Enums.BrandEnum.OnePlus;

                case "oppo":
                    return Enums.BrandEnum.OPPO;

                case "vivo":
                    return Enums.BrandEnum.Vivo;

                case "sony":
                case "sony_ericsson":
                    return Enums.BrandEnum.Sony;

                case "lg":
                    return Enums.BrandEnum.LG;

                case "motorola":
                    return Enums.BrandEnum.Motorola;
            }

            return Enums.BrandEnum.Unknown;
        }
    }
}
