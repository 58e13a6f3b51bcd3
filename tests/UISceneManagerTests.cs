/*
 * Drives UISceneManager through the scene that Program.Load builds, stepping frames with
 * PlayerLoop.Run and checking the current view, game state, prefs and SDK calls. The constructor
 * clears PlayerPrefs and the static flags a test may change, then rebuilds the scene and runs half
 * a second of frames, since this static state would otherwise carry from one test to the next. SDK
 * answers are steered beforehand through TJSDKBase.paid, TJAds.rewardOutcome and
 * internetReachability.
 */
using System.IO;
using System.Linq;
using GameFramework.SimpleGame;
using SnakeBalls;
using UnityEngine;
using VELMENEX.DevKit;
using Xunit;
using static SnakeBalls.UISceneManager;

public class UISceneManagerTests
{
    /// <summary>
    /// Null until a callback answers, so a callback that never runs can be told from one that
    /// answered false.
    /// </summary>
    bool? answer;

    public UISceneManagerTests()
    {
        PlayerPrefs.DeleteAll();
        // firstt and tjmini are static fields of UISceneManager, reset here like the other shared
        // state.
        firstt = tjmini = 0;
        Game.Instance.IsPause = Game.Instance.IsPlaying = ChallengeManager.CustomChallengeModel = TJSDKBase.Instance.paid = false;
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        TJAds.rewardOutcome = EventType.发放奖励;
        Program.Load();
        PlayerLoop.Run(0.5f);
    }

    static string View => Instance.GetCurSceneObj().name;
    /// <summary>
    /// Names of all views under the manager, inactive ones included, then the current one;
    /// "StartView:StartView" means only StartView is left.
    /// </summary>
    static string Views => string.Join(",", Instance.GetComponentsInChildren<CanvasGroup>().Select(c => c.gameObject.name)) + ":" + View;
    static Skin[] Skins => Instance.GetComponentInChildren<ShopItems>().skins;

    [Fact]
    public void StartFadesInAndDropsHealthNotice()
    {
        Assert.Equal((1f, false, true), (Instance.GetCurSceneObj().GetComponent<CanvasGroup>().alpha, Instance.sceneMask.activeSelf, Instance.heath != null));
        PlayerLoop.Run(2);
        Assert.True(Instance.heath == null);
        ChallengeManager.CustomChallengeModel = true;
        Program.Load();
        PlayerLoop.Run(0.1f);
        Assert.Equal(("ChanllengeStartView", true), (View, Instance.sceneMask.activeSelf));
    }

    [Fact]
    public void StartButtonsSwitchViews()
    {
        Instance.CallStartSnake();
        Assert.Equal(("GameView", GameState.Playing, true), (View, PKListener.State, Game.Instance.IsPlaying));
        Instance.CallStartBall();
        Assert.Equal("GameView2", View);
        Instance.Chanllenge();
        Assert.Equal("ChanllengeView", View);
    }

    [Fact]
    public void GameOverThenContinue()
    {
        Game.Instance.GameOver();
        Game.Instance.PauseGame();
        PlayerLoop.Run(0.4f);
        // Pausing sets timeScale to 0 before the 0.4 s run, yet the end view must still appear
        // with the mask hidden.
        Assert.Equal(("EndView", GameState.OnEnd, false), (View, PKListener.State, Instance.sceneMask.activeSelf));
        Instance.CallContinue();
        Assert.Equal("StartView", View);
    }

    [Fact]
    public void WatchedAdRevives()
    {
        Instance.CallStartSnake();
        Game.Instance.GameOver();
        Instance.ReviveBtnClick(b => answer = b);
        Assert.Empty(GameObject.Find("ObjectRoot/BlockRoot").GetComponentsInChildren<Block>());
        Assert.Equal((true, "GameView", true, false), (answer, View, Game.Instance.IsPlaying, Game.Instance.IsPause));
    }

    [Fact]
    public void ReviveOfflineOrUnrewardedFails()
    {
        Game.Instance.GameOver();
        // With the unrewarded outcome, the callback must answer false and the phase must stay
        // OnEnd.
        TJAds.rewardOutcome = EventType.不发奖励;
        Instance.ReviveBtnClick(b => answer = b);
        Assert.Equal((false, false, GameState.OnEnd), (answer, Game.Instance.IsPause, PKListener.State));
        Application.internetReachability = NetworkReachability.NotReachable;
        answer = null;
        EndView.Instance.promiObj.SetActive(false);
        Instance.ReviveBtnClick(b => answer = b);
        Assert.Equal((false, true, GameState.OnEnd, false), (answer, EndView.Instance.promiObj.activeSelf, PKListener.State, Game.Instance.IsPause));
    }

    [Fact]
    public void UnlockAllNeedsPayment()
    {
        Instance.SwitchScene(SceneName.ShopView);
        // paid is false at first, so PayAndroid answers unpaid and every skin must stay locked.
        Instance.UnlockAll(b => answer = b);
        Assert.All(Skins, skin => Assert.True(skin.IsLocked));
        TJSDKBase.Instance.paid = true;
        Instance.UnlockAll(b => answer = b);
        Assert.All(Skins, skin => Assert.False(skin.IsLocked));
        // Unlocking must also cover index 2, which has no shop item and so is seen only through
        // PrefData.
        Assert.DoesNotContain(SkinConfig.Instance.Infos, info => info.isLocked);
    }

    [Fact]
    public void BuyingASkinCostsItsPrice()
    {
        Instance.SwitchScene(SceneName.ShopView);
        Instance.UpdateCoins(300);
        Instance.ConfirmBought(Skins[0]);
        // Skin index 1 costs 200, so 300 coins leave 100.
        Assert.Equal((300 - Skins[0].SkinPrice, false, false), (PrefData.Coins, Skins[0].IsLocked, SkinConfig.Instance.Infos[0].isLocked));
    }

    [Fact]
    public void WatchAdsPaysTenCoinsUpToFifteenAds()
    {
        Instance.WatchAds(b => answer = b);
        Assert.Equal((true, 10, 1), (answer, PrefData.Coins, PlayerPrefs.GetInt("ADTimes")));
        PlayerPrefs.SetInt("ADTimes", 15);
        // This callback would set answer to false, so answer staying true shows it is not called
        // at the 15-ad limit, and no coins are paid.
        Instance.WatchAds(b => answer = false);
        Assert.Equal((true, 10), (answer, PrefData.Coins));
    }

    [Fact]
    public void ShareSavesPictureAndUnlocksShareSkins()
    {
        var path = Application.persistentDataPath + "/shareimg.jpg";
        // Deleted first so the assert proves Share wrote the file; FF D8 is the JPEG
        // start-of-image marker.
        File.Delete(path);
        Instance.SwitchScene(SceneName.ShopView);
        Instance.Share();
        Assert.Equal(new byte[] { 0xFF, 0xD8 }, File.ReadAllBytes(path)[..2]);
        Assert.Equal((true, "true"), (PrefData.IsBought(20), PlayerPrefs.GetString("shareSate")));
        Instance.ShareCallback(true);
        // Coin skins must stay locked or show their lock image; share skins must do neither.
        Assert.All(Skins, skin => Assert.Equal(skin.skinGetWay == SkinGetWay.coin, skin.IsLocked || skin.LockImg.activeSelf));
    }

    [Fact]
    public void InterstitialOnceAfterHalfASecond()
    {
        // normalShown is static and not reset by the constructor, so counts are taken relative to
        // it.
        int shown = TJAds.normalShown;
        Instance.ShowTJAP();
        Instance.CloseTj();
        PlayerLoop.Run(1);
        Instance.ShowTJAP();
        PlayerLoop.Run(0.4f);
        // No show within 0.4 s of the call. The final count of exactly one more then puts the only
        // show in the next 0.2 s, with the repeat call and the NoAD call adding none.
        Assert.Equal(shown, TJAds.normalShown);
        PlayerLoop.Run(0.2f);
        Instance.ShowTJAP();
        PlayerLoop.Run(1);
        tjmini = 0;
        PlayerPrefs.SetInt("NoAD", 1);
        Instance.ShowTJAP();
        PlayerLoop.Run(1);
        Assert.Equal(shown + 1, TJAds.normalShown);
    }

    [Fact]
    public void BackToHomeAndRestartReloadTheScene()
    {
        var first = Instance;
        Game.Instance.PauseGame();
        Instance.BackToHome();
        // Going home reloads Main, so a new UISceneManager exists as soon as the call returns,
        // with timeScale back to 1.
        Assert.NotSame(first, Instance);
        Assert.Equal(("StartView", 1f, false), (View, Time.timeScale, Game.Instance.IsPause));
        Instance.Restart();
        PlayerLoop.Run(0.1f);
        Assert.Equal("GameView", View);
    }

    [Fact]
    public void ViewStack()
    {
        Instance.ShowScene(SceneName.ShopView);
        Instance.HideScene(true);
        PlayerLoop.Run(0.4f);
        Assert.Equal("StartView:StartView", Views);
        Instance.ShowScene(SceneName.PromitView);
        Instance.BackScene();
        Assert.Equal("StartView:StartView", Views);
        Instance.ShowScene(SceneName.PromitView);
        Instance.HidePreScene();
        Assert.Equal("PromitView:PromitView", Views);
    }

    [Fact]
    public void CoinPriceMinIsTheNextLockedSkin()
    {
        Instance.CoinPriceMin();
        // With nothing bought the minimum is index 1's 200, not the 0 of index 20; after buying
        // index 1 it becomes index 2's 500.
        Assert.Equal(200, PlayerPrefs.GetInt("PriceMin"));
        PrefData.BoughtSkin(1);
        Instance.CoinPriceMin();
        Assert.Equal(500, PlayerPrefs.GetInt("PriceMin"));
    }
}
