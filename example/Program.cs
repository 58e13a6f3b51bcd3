// Runs the game in place of Unity: builds the scene and the view prefabs, runs frames, clicks buttons.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using GameFramework.SimpleGame;
using SnakeBalls;
using UnityEngine;
using UnityEngine.SceneManagement;
using static SnakeBalls.UISceneManager;

public static class Program
{
    /// <summary>
    /// Registers a texture and one prefab per SceneName under "Scenes/&lt;name&gt;", then loads
    /// Main, which destroys every root object and runs BuildMain; calling it again, as the tests
    /// do, rebuilds the prefabs and the scene from scratch.
    /// </summary>
    public static void Load()
    {
        Resources.Add("Share/ShareImgM4399", () => new Texture2D(64, 64));
        foreach (SceneName view in Enum.GetValues(typeof(SceneName)))
        {
            Resources.Add("Scenes/" + view, () => View(view));
        }
        SceneManager.scenes["Main"] = BuildMain;
        SceneManager.LoadScene("Main");
    }

    /// <summary>
    /// The canvas stays inactive while its parts are wired, so UISceneManager and
    /// CloseBannerManager wake only at SetActive(true), when sceneMask, heath and SceneParent
    /// already exist.
    /// </summary>
    static void BuildMain()
    {
        var canvas = new GameObject("Canvas");
        canvas.SetActive(false);
        var ui = canvas.AddComponent<UISceneManager>();
        new GameObject("SceneParent", canvas.transform);
        new GameObject("CloseBanner", canvas.transform).AddComponent<CloseBannerManager>();
        ui.sceneMask = Hidden("SceneMask", canvas);
        ui.heath = Hidden("Heath", canvas);
        // Blocks sit under a second root, ObjectRoot, which the tests reach by the path
        // "ObjectRoot/BlockRoot".
        var blockRoot = new GameObject("BlockRoot", new GameObject("ObjectRoot").transform);
        for (int i = 0; i < 3; i++)
        {
            new GameObject("Block", blockRoot.transform).AddComponent<Block>();
        }
        canvas.SetActive(true);
    }

    // A prefab is built outside the scene, so its Awake waits until Instantiate places a copy.
    static GameObject View(SceneName name)
    {
        // Every view gets a CanvasGroup, which the tests read for alpha and use to list the views.
        var view = new GameObject(name.ToString());
        view.AddComponent<CanvasGroup>();
        if (name == SceneName.EndView)
        {
            view.AddComponent<EndView>().promiObj = Hidden("promiObj", view);
        }
        else if (name == SceneName.ChanllengeView)
        {
            view.AddComponent<ChanllengeView>().noAdGo = Hidden("noAdGo", view);
        }
        else if (name == SceneName.ShopView)
        {
            // Indices 1 and 20 match SkinConfig entries; index 2 is configured but has no shop
            // item.
            view.AddComponent<ShopItems>().skins = new[] { Skin(view, 1, SkinGetWay.coin), Skin(view, 20, SkinGetWay.share) };
        }
        return view;
    }

    /// <summary>
    /// LockImg is set after AddComponent. This works because the prefab root lies outside the
    /// scene, so Awake, which uses LockImg, waits for Instantiate.
    /// </summary>
    static Skin Skin(GameObject shop, int index, SkinGetWay way)
    {
        var skin = new GameObject("Skin" + index, shop.transform) { tag = "SkinItem" }.AddComponent<Skin>();
        skin.SkinIndex = index;
        skin.skinGetWay = way;
        skin.LockImg = new GameObject("LockImg", skin.transform);
        return skin;
    }

    static GameObject Hidden(string name, GameObject parent)
    {
        var child = new GameObject(name, parent.transform);
        child.SetActive(false);
        return child;
    }

    public static void Main()
    {
        Load();
        PlayerLoop.Run(0.6f);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // Each line is "wait seconds", "offline", "gameover" or a public UISceneManager method
            // name followed by its arguments, for example "UpdateCoins 300".
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words[0] == "wait")
            {
                // InvariantCulture makes "0.5" parse with a dot in any locale.
                PlayerLoop.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
            }
            else if (words[0] == "offline")
            {
                Application.internetReachability = NetworkReachability.NotReachable;
            }
            else if (words[0] == "gameover")
            {
                Game.Instance.GameOver();
            }
            else
            {
                var method = typeof(UISceneManager).GetMethod(words[0]);
                // The parameter at Position p takes the word at p + 1, since words[0] is the
                // method name.
                method.Invoke(Instance, method.GetParameters().Select(p => Argument(p, words.ElementAtOrDefault(p.Position + 1))).ToArray());
            }
            // After every command, 0.6 s of frames let coroutines and tweens run before the state
            // is printed.
            PlayerLoop.Run(0.6f);
            Console.WriteLine("view: " + Instance.GetCurSceneObj().name + ", coins: " + PrefData.Coins);
        }
    }

    /// <summary>
    /// Callbacks never come from the input: they print the method name and the answer. A missing
    /// word gives the parameter's default. A Skin is the active SkinItem with that index, so the
    /// shop must be showing. Other types are parsed, enums by name.
    /// </summary>
    static object Argument(ParameterInfo parameter, string word)
    {
        var type = parameter.ParameterType;
        if (type == typeof(Action<bool>))
        {
            return new Action<bool>(answer => Console.WriteLine(parameter.Member.Name + " answered " + answer));
        }
        if (word == null)
        {
            return parameter.DefaultValue;
        }
        if (type == typeof(Skin))
        {
            return GameObject.FindGameObjectsWithTag("SkinItem").Select(item => item.GetComponent<Skin>()).First(skin => skin.SkinIndex == int.Parse(word));
        }
        return type.IsEnum ? Enum.Parse(type, word) : Convert.ChangeType(word, type);
    }
}
