/*
 * Keeps coins, skin ownership and the no-ad flag in PlayerPrefs, reading the key afresh on every
 * access.
 */
using UnityEngine;

namespace SnakeBalls
{
    public static class PrefData
    {
        /// <summary>
        /// A plain static counter held in memory, not in PlayerPrefs.
        /// </summary>
        public static int ADTimes;

        public static int Coins => PlayerPrefs.GetInt("Coins", 0);

        public static void AddCoins(int coins) => PlayerPrefs.SetInt("Coins", Coins + coins);
        /// <summary>
        /// There is no lower bound: 100 coins minus 200 stores -100.
        /// </summary>
        public static void ReduceCoins(int coins) => PlayerPrefs.SetInt("Coins", Coins - coins);

        public static bool IsBought(int index) => PlayerPrefs.GetInt("Skin" + index, 0) == 1 || PlayerPrefs.GetInt("UnlockAll", 0) == 1;
        public static void BoughtSkin(int index) => PlayerPrefs.SetInt("Skin" + index, 1);
        public static void UnlockAllSkin() => PlayerPrefs.SetInt("UnlockAll", 1);

        public static void SetPriceMin(int price) => PlayerPrefs.SetInt("PriceMin", price);

        public static bool IsNoAD() => PlayerPrefs.GetInt("NoAD", 0) == 1;
    }
}
