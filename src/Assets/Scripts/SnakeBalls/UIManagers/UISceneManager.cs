/*
 * Drives the game's UI screens: it loads scene prefabs by enum name from Resources under a shared
 * parent, fades them in or out, and keeps a current and a previous screen object. SwitchScene
 * replaces the current screen and destroys the old one. ShowScene overlays a new screen and keeps
 * the old one, so BackScene or HideScene can return to it; the game-over flow relies on this to
 * put the end view over the game view, which a successful revive then restores. The class also
 * links game lifecycle hooks to rewarded ads, purchases, sharing and coin and skin records.
 */
using UnityEngine;
using System.Collections;
using VELMENEX.DevKit;
using GameFramework;
using GameFramework.SimpleGame;
using DG.Tweening;
using UnityEngine.SceneManagement;
using System.IO; 
using EventType = VELMENEX.DevKit.EventType;

namespace SnakeBalls
{
    public class UISceneManager : GameBehaviour
    {
        /// <summary>
        /// Assigned in OnAwake only while it is null, so the first instance to wake keeps the slot.
        /// </summary>
        public static UISceneManager Instance;

        public enum SceneName
        {
            StartView,
            GameView,
            GameView2,
            EndView,
            EndView2,
            ShopView,
            PromitView,
            ChanllengeView,
            ChanllengeStartView
        }

        /// <summary>
        /// Static fields such as this one keep their values across the scene reloads done by
        /// BackToHome and Restart.
        /// </summary>
        public static int reviveIndex = -1;

        private Skin PreBoughtSkin;
        public Skin SelectedItem { get; set; }

        /// <summary>
        /// -1 means not yet computed; ScreenScale fills it on first read and never refreshes it.
        /// </summary>
        private static float screenScale = -1;

        public static float ScreenScale
        {
            get
            {
                if (screenScale == -1)
                {
                    // Aspect ratio relative to 16:9; for example, height 2340 and width 1080 give
                    // 2.1667 / 1.7778 ≈ 1.22, while 1920 by 1080 gives exactly 1.
                    screenScale = (float)Screen.height / Screen.width / (16f / 9f);
                }
                return screenScale;
            }
        }

        public static int DiedCount;
        public static int tjmini = 0;
        public static int watchADCount = 0;
        private bool isGameState;
        public GameObject heath;
        /// <summary>
        /// Stays 0 until the startup overlay has been shown for two seconds, so the overlay appears
        /// only on the first OnAwake after launch.
        /// </summary>
        public static int firstt = 0;

        public GameObject curSceneObj;
        public GameObject preSceneObj;

        public bool isChange;

        public GameObject sceneMask;

        private Transform sceneParent;
        private long startTime;
        private SceneName curSceneName;

        private static bool isLogin = true;

        public GameObject GetCurSceneObj()
        {
            return curSceneObj;
        }

        public SceneName GetCurSceneName()
        {
            return curSceneName;
        }

        /// <summary>
        /// Overlays a screen: the old current object becomes preSceneObj and is left alive, unlike
        /// SwitchScene.
        /// </summary>
        public void ShowScene(SceneName sceneName, bool showAni = true)
        {
            curSceneName = sceneName;
            Debug.Log("ShowScene:" + sceneName);

            preSceneObj = curSceneObj;

            // The prefab path is the enum name, so SceneName.EndView loads "Scenes/EndView"; each
            // enum value needs a matching prefab with a CanvasGroup.
            curSceneObj = Instantiate(Resources.Load<GameObject>("Scenes/" + sceneName), sceneParent);

            if (showAni)
            {
                curSceneObj.GetComponent<CanvasGroup>().alpha = 0;
                // SetUpdate(true) makes the fade ignore Time.timeScale, so it still runs while the
                // game is paused; sceneMask is active only while the tween runs.
                DOTween.To(() => { return curSceneObj.GetComponent<CanvasGroup>().alpha; }, x => curSceneObj.GetComponent<CanvasGroup>().alpha = x, 1, 0.3f)
                    .SetEase(Ease.Linear)
                    .SetUpdate(true)
                    .OnStart(() => { sceneMask.SetActive(true); })
                    .OnComplete(() => { sceneMask.SetActive(false); });
            }
            // Moves the banner manager after the new screen in the hierarchy so it draws on top;
            // unlike SwitchScene, there is no null check here.
            CloseBannerManager.Instance.SetAsLastSibling();
        }

        /// <summary>
        /// Destroys the current screen and, if there is a previous one, makes it current again;
        /// with showAni, this happens only when the fade-out finishes.
        /// </summary>
        public void HideScene(bool showAni = false)
        {
            if (showAni)
            {
                DOTween.To(() => { return curSceneObj.GetComponent<CanvasGroup>().alpha; }, x => curSceneObj.GetComponent<CanvasGroup>().alpha = x, 0, 0.3f)
                    .SetEase(Ease.Linear)
                    .SetUpdate(true)
                    .OnStart(() => { sceneMask.SetActive(true); })
                    .OnComplete(() =>
                    {
                        sceneMask.SetActive(false);
                        Destroy(curSceneObj);
                        if (preSceneObj != null)
                        {
                            curSceneObj = preSceneObj;
                        }
                    });
            }
            else
            {
                Destroy(curSceneObj);
                if (preSceneObj != null)
                {
                    curSceneObj = preSceneObj;
                }
            }
        }

        public void HidePreScene()
        {
            if (preSceneObj != null)
            {
                Destroy(preSceneObj);
                preSceneObj = null;
            }
        }

        /// <summary>
        /// Does nothing when there is no previous screen; otherwise it drops the overlay and clears
        /// preSceneObj, so a second call is a no-op.
        /// </summary>
        public void BackScene()
        {
            if (preSceneObj != null)
            {
                Destroy(curSceneObj);
                curSceneObj = preSceneObj;
                preSceneObj = null;
            }
        }

        /// <summary>
        /// Replaces the current screen: the old object is destroyed right away without animation,
        /// or after the fade-in completes with animation.
        /// </summary>
        public void SwitchScene(SceneName sceneName, bool showAni = true)
        {
            curSceneName = sceneName;
            Debug.Log("SwitchScene:" + sceneName);
            preSceneObj = curSceneObj;

            curSceneObj = Instantiate(Resources.Load<GameObject>("Scenes/" + sceneName), sceneParent);

            if (showAni)
            {
                curSceneObj.GetComponent<CanvasGroup>().alpha = 0;
                // This tween has no SetUpdate(true), so it follows scaled time, unlike the one in
                // ShowScene.
                DOTween.To(() => { return curSceneObj.GetComponent<CanvasGroup>().alpha; }, x => curSceneObj.GetComponent<CanvasGroup>().alpha = x, 1, 0.3f)
                    .SetEase(Ease.Linear)
                    .OnStart(() => { sceneMask.SetActive(true); })
                    .OnComplete(() =>
                    {
                        sceneMask.SetActive(false);
                        if (preSceneObj != null)
                        {
                            Destroy(preSceneObj);
                            preSceneObj = null;
                        }
                    });
            }
            else
            {
                if (preSceneObj != null)
                {
                    Destroy(preSceneObj);
                    preSceneObj = null;
                }
            }

            if(CloseBannerManager.Instance != null)
            {
                CloseBannerManager.Instance.SetAsLastSibling();
            }
        }

        protected override void OnLoadGame()
        {
            if (!firstLevelLoad)
            {
                ShowScene(SceneName.StartView, true);
            }


        }

        /// <summary>
        /// Clears the selected skin, then overlays EndView on top of the game screen, which stays
        /// alive underneath.
        /// </summary>
        protected override void OnGameOver()
        {
            PKListener.State = GameState.OnEnd;
            SelectedItem = null;
            ShowEndView();
        }

        /// <summary>
        /// sceneParent must be found before the first SwitchScene call, because new screens are
        /// instantiated under it.
        /// </summary>
        protected override void OnAwake()
        {

            Application.targetFrameRate = 60;
      
            TJSDKBase.Instance.Setup();

            Debug.Log(TJDK.GO);

            if (Instance == null)
            {
                Instance = this;
            }

            sceneParent = GameObject.Find("Canvas/SceneParent").transform;

            if (!ChallengeManager.CustomChallengeModel)
            {
                SwitchScene(SceneName.StartView, true);
            }
            else
            {
                SwitchScene(SceneName.ChanllengeStartView, true);
            }

            isChange = false;
            // A lambda subscribed to a static event stays registered for as long as that event
            // exists.
            ScoreManager.onBestScoreChange += () => { isChange = true; };

            isGameState = false;

            if (heath != null)
            {
                if (firstt == 0)
                {
                    heath.transform.SetAsLastSibling();
                    heath.SetActive(true);
                    StartCoroutine(ShowHeath());
                }
            }
        }

        IEnumerator ShowHeath()
        {
            yield return new WaitForSeconds(2);
            firstt = 1;
            Destroy(heath);
        }

        public void ShowStartView()
        {
            SwitchScene(SceneName.StartView, true);
        }

        /// <summary>
        /// Restart sets GameTool.IsReplay before it reloads the scene, so after the reload the flag
        /// is cleared here and play starts at once without the start view.
        /// </summary>
        protected override void OnStart()
        {
            if (firstLevelLoad)
            {
                Game.Instance.CallFirstLoadGame();
            }

            if (GameTool.IsReplay)
            {
                GameTool.IsReplay = false;
                CallStartSnake();
            }

            // The first launch only records the pref; on later launches isLogin is turned off one
            // second after start.
            if (PlayerPrefs.GetInt("isFirstShowBanner", 0) == 0)
            {
                PlayerPrefs.SetInt("isFirstShowBanner", 1);
            }
            else
            {
                Timer.DelayToDo(() =>
                {
                    if (isLogin)
                    {
                        isLogin = false;
                    }
                }, 1f);
            }
        }

        /// <summary>
        /// Starts the main mode through Game.GameStart. CallStartBall switches to GameView2 without
        /// that call.
        /// </summary>
        public void CallStartSnake()
        {
            TJSDKBase.Instance.AnalyzeEvent("play", null);
            startTime = System.DateTime.Now.Ticks;
            PKListener.State = GameState.Playing;
            Game.Instance.GameStart();
            SwitchScene(SceneName.GameView, false);
        }


        public void CallStartBall()
        {
            TJSDKBase.Instance.AnalyzeEvent("play", null);
            startTime = System.DateTime.Now.Ticks;
            PKListener.State = GameState.Playing;
            SwitchScene(SceneName.GameView2, false);
        }

        public void ShowEndView()
        {
            ShowScene(SceneName.EndView, true);
            PKListener.State = GameState.OnEnd;
        }


        /// <summary>
        /// Pauses the game, then ends in ReviveCallback followed by act with the same result: false
        /// at once when offline, otherwise whichever of the three ad outcome events fires.
        /// </summary>
        public void ReviveBtnClick(System.Action<bool> act)
        {
            TJSDKBase.Instance.AnalyzeEvent("JSJM_FH", null);
            TJSDKBase.Instance.AnalyzeEvent("Resurrection", null);
            Debug.Log("show ad");
            Game.Instance.PauseGame();

            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                ReviveCallback(false);
                act.Invoke(false);
            }
            else
            {
                var param = new TJAds.Param();
                param.cbi.Add(EventType.发放奖励, delegate ()
                {
                    ReviveCallback(true);
                    act.Invoke(true);
                });

                param.cbi.Add(EventType.不发奖励, delegate ()
                {
                    ReviveCallback(false);
                    act.Invoke(false);
                });

                param.cbi.Add(EventType.没有广告, delegate ()
                {
                    ReviveCallback(false);
                    act.Invoke(false);
                });

                TJAds.ShowReward(param);

            }

        }

        /// <summary>
        /// On success, the end-view overlay is removed by BackScene so the game screen that
        /// ShowScene kept underneath becomes current again. Blocks are cleared before the game
        /// resumes.
        /// </summary>
        public void ReviveCallback(bool success)
        {
            TJSDKBase.Instance.AnalyzeEvent("button_revive", null);
            if (success)
            {
                PKListener.State = GameState.Playing;
                ClearAllBlock();
                ContinueManager.Instance.OnRewardedAdEnd(true);
                BackScene();
                Game.Instance.PauseGame();
                TJSDKBase.Instance.AnalyzeEvent("ad_Resurrection", null);
            }
            else
            {
                // Either failure notice is shown only if its view instance currently exists.
                if (ChanllengeView.instance != null)
                {
                    ChanllengeView.instance.noAdGo.SetActive(true);
                }
                if (EndView.Instance != null)
                {
                    EndView.Instance.promiObj.SetActive(true);
                }
                PKListener.State = GameState.OnEnd;
                Game.Instance.PauseGame();
            }
        }

        public void CallContinue()
        {
            Game.Instance.Restart();
        }

        public void UnlockAll(System.Action<bool> act)
        {
            string info = "30元解锁全部皮肤";
            TJSDKBase.Instance.PayAndroid("30", "全部解锁", info, (bool b) =>
            {
                if (b)
                {
                    UnLockAllCallback(30, b);
                    act.Invoke(true);
                }
            });
        }

        /// <summary>
        /// Acts only when suc is true and coinNum is exactly 30, the value UnlockAll passes. It
        /// marks the saved data and also each skin under the first ShopItems found among this
        /// object's children.
        /// </summary>
        void UnLockAllCallback(int coinNum, bool suc)
        {
            Debug.Log("skill all --->" + coinNum + "suc");
            if (suc && coinNum == 30)
            {
                TJSDKBase.Instance.AnalyzeEvent("PF_ALL", null);
                PrefData.UnlockAllSkin();
                var skins = GetComponentInChildren<ShopItems>().skins;
                foreach (var item in skins)
                {
                    item.BeBought();
                }
            }
        }

        public void OnBuyCoinView()
        {
        }

        public void OnNuyCoinCloseClick()
        {
        }

        public void PromitDifeCoin()
        {
        }

        public void PromitDificCoin2()
        {
        }

        public void UpdateSkins()
        {
        }


        /// <summary>
        /// Records the price of the first locked skin in config order; if no skin is locked,
        /// nothing is written.
        /// </summary>
        public void CoinPriceMin()
        {
            for (int i = 0; i < SkinConfig.Instance.Infos.Count; i++)
            {
                if (SkinConfig.Instance.Infos[i].isLocked)
                {
                    PrefData.SetPriceMin(SkinConfig.Instance.Infos[i].skinPrice);
                    break;
                }
            }
        }

        /// <summary>
        /// Reloading the active scene rebuilds every screen. Time.timeScale is reset to 1 because
        /// it persists across scene loads.
        /// </summary>
        public void BackToHome()
        {
            TJSDKBase.Instance.CloseBanner();
            Game.Instance.IsPause = false;
            PKListener.State = GameState.OnStart;
            Time.timeScale = 1;
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        }
        public void Restart()
        {
            Game.Instance.IsPause = false;
            Time.timeScale = 1;
            GameTool.IsReplay = true;
            
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        }

        /// <summary>
        /// Bought reads PreBoughtSkin, so it must be set here first.
        /// </summary>
        public void ConfirmBought(Skin skin)
        {
            PreBoughtSkin = skin;
            Bought();
        }

        public void Bought()
        {
            PrefData.BoughtSkin(PreBoughtSkin.SkinIndex);
            PreBoughtSkin.BeBought();
            UpdateCoins(-PreBoughtSkin.SkinPrice);

        }

        /// <summary>
        /// A positive amount adds coins; zero or a negative amount subtracts its absolute value.
        /// For example, -50 calls ReduceCoins(50), and 0 calls ReduceCoins(0).
        /// </summary>
        public void UpdateCoins(int coins)
        {
            if (coins > 0)
            {
                PrefData.AddCoins(coins);
            }
            else
            {
                PrefData.ReduceCoins(Mathf.Abs(coins));
            }
        }

        public void PromitMsg(string msg)
        {

        }

        /// <summary>
        /// GetComponentsInChildren skips inactive objects by default, so only active blocks under
        /// the block root are killed.
        /// </summary>
        public void ClearAllBlock()
        {
            Transform BlockParent = GameObject.Find("ObjectRoot/BlockRoot").transform;
            Block[] blocks = BlockParent.GetComponentsInChildren< Block>();
            for (int i = 0; i < blocks.Length; i++)
            {
                blocks[i].Kill(true);
            }
        }


        /// <summary>
        /// 看广告
        /// </summary>
        public void WatchAds(System.Action<bool> act)
        {
            // The count is reloaded from PlayerPrefs on each call. At 15 or more the method
            // returns without invoking act.
            PrefData.ADTimes = PlayerPrefs.GetInt("ADTimes", 0);
            if (PrefData.ADTimes >= 15) { return; }
            TJSDKBase.Instance.AnalyzeEvent("get_ads20", null);

            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                EndView.Instance.promiObj.SetActive(true);
                act.Invoke(false);
            }
            else
            {
                TJSDKBase.Instance.AnalyzeEvent("Incent_show", null);
                var param = new TJAds.Param();

                param.cbi.Add(EventType.发放奖励, delegate ()
                {
                    WatchAdSuc();
                    act.Invoke(true);
                });

                param.cbi.Add(EventType.不发奖励, delegate ()
                {
                    EndView.Instance.promiObj.SetActive(true);
                    act.Invoke(false);
                });

                param.cbi.Add(EventType.没有广告, delegate ()
                {
                    EndView.Instance.promiObj.SetActive(true);
                    act.Invoke(false);
                });

                TJAds.ShowReward(param);

            }

        }

        /// <summary>
        /// Each reward increments and saves the ad count checked in WatchAds, and adds 10 coins.
        /// </summary>
        public void WatchAdSuc()
        {
            PrefData.ADTimes++;
            PlayerPrefs.SetInt("ADTimes", PrefData.ADTimes);
            PrefData.AddCoins(10);
            TJSDKBase.Instance.AnalyzeEvent("5", null);
            Umeng.GA.Bonus("金币激励", 10, 1, Umeng.GA.BonusSource.Source5);
        }

        public void Share()
        {

            Texture2D t = Resources.Load("Share/ShareImgM4399") as Texture2D;
            // The JPG is written to persistentDataPath as shareimg.jpg, and each share overwrites
            // it.
            byte[] bytes = t.EncodeToJPG();
            string filePath = string.Format("{0}/{1}", Application.persistentDataPath,"shareimg.jpg");
            File.WriteAllBytes(filePath, bytes);

            string shareContent = "强烈安利 贪吃蛇大战2048 这款游戏，全新的玩法，超好玩，简直有毒啊!";
            string sharePath = TJSDKBase.Instance.sharePath;

            Debug.Log("share:" + shareContent + sharePath);
            TJSDKBase.Instance.Share("贪吃蛇大战2048", shareContent, filePath, sharePath, (bool b) =>
            {
                if (b)
                {
                    // A successful share records skin index 20 as bought and stores a string pref
                    // flag.
                    PrefData.BoughtSkin(20);
                    PlayerPrefs.SetString("shareSate", "true");
                }
            }, null);
        }

        public void ShareCallback(bool b)
        {
            if (b)
            {
                // FindGameObjectsWithTag returns only active objects, so skins in an inactive shop
                // are not unlocked here.
                var skinGameObjs = GameObject.FindGameObjectsWithTag("SkinItem");
                for (int i = 0; i < skinGameObjs.Length; i++)
                {
                    if (skinGameObjs[i].GetComponent<Skin>().skinGetWay == SkinGetWay.share)
                    {
                        skinGameObjs[i].GetComponent<Skin>().IsLocked = false;
                        skinGameObjs[i].GetComponent<Skin>().LockImg.SetActive(false);
                    }
                }

            }
            else
            {
                PromitMsg("分享失败");
            }
        }

        public void ShowRank()
        {
            Debug.Log("rank");
        }

        public void Evaluate()
        {
        }

        public void Chanllenge()
        {
            Debug.Log("挑战模式");
            SwitchScene(SceneName.ChanllengeView, true);
            TJSDKBase.Instance.AnalyzeEvent("home_challenge", null);
        }

        public void PromitShare()
        {
        }

        /// <summary>
        /// Skipped when PrefData.IsNoAD reports true. The coroutine is started by name so CloseTj
        /// can stop it by the same name during its half-second wait.
        /// </summary>
        public void ShowTJAP()
        {
            if (PrefData.IsNoAD())
            {
                return;
            }
            StartCoroutine("ShowTjap");
        }

        public void CloseTj()
        {
            StopCoroutine("ShowTjap");
        }

        IEnumerator ShowTjap()
        {
            yield return new WaitForSeconds(0.5f);
            // tjmini is static and set to 1 after the first display, so this ad is shown at most
            // once while the static keeps its value, even across scene reloads.
            if (tjmini == 0)
            {
                TJAds.ShowNormal(new TJAds.Param());
                tjmini = 1;
            }
        }
    }
}
