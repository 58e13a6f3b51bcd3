// Stand-in for Umeng analytics: prints each bonus.
namespace Umeng
{
    public static class GA
    {
        public enum BonusSource
        {
            Source5
        }

        public static void Bonus(string item, int amount, double price, BonusSource source) => UnityEngine.Debug.Log("bonus " + item + " x" + amount + " from " + source);
    }
}
