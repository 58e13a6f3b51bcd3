/*
 * Prices each skin by index; a SkinInfo's lock state is not stored but asked of PrefData each
 * time, so a purchase or unlock-all shows at once.
 */
using System.Collections.Generic;

namespace SnakeBalls
{
    public class SkinInfo
    {
        public int skinIndex;
        public int skinPrice;
        public bool isLocked => !PrefData.IsBought(skinIndex);
    }

    public class SkinConfig
    {
        public static readonly SkinConfig Instance = new SkinConfig();

        public List<SkinInfo> Infos = new List<SkinInfo>
        {
            new SkinInfo { skinIndex = 1, skinPrice = 200 },
            new SkinInfo { skinIndex = 2, skinPrice = 500 },
            new SkinInfo { skinIndex = 20, skinPrice = 0 }
        };
    }
}
