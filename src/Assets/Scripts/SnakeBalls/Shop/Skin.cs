/*
 * A shop skin reads its lock state from PrefData once, in Awake, and shows LockImg to match;
 * BeBought clears both, while ShopItems only lists the skins.
 */
using UnityEngine;

namespace SnakeBalls
{
    public enum SkinGetWay
    {
        coin,
        share
    }

    public class Skin : MonoBehaviour
    {
        public int SkinIndex;
        public SkinGetWay skinGetWay;
        public GameObject LockImg;

        public bool IsLocked { get; set; }

        /// <summary>
        /// An index absent from SkinConfig finds null and throws here.
        /// </summary>
        public int SkinPrice => SkinConfig.Instance.Infos.Find(info => info.skinIndex == SkinIndex).skinPrice;

        void Awake()
        {
            IsLocked = !PrefData.IsBought(SkinIndex);
            LockImg.SetActive(IsLocked);
        }

        public void BeBought()
        {
            IsLocked = false;
            LockImg.SetActive(false);
        }
    }

    public class ShopItems : MonoBehaviour
    {
        public Skin[] skins;
    }
}
