// Stand-in for the VELMENEX DevKit ad, payment, share and analytics SDK: prints each call; payment answers unpaid.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace VELMENEX.DevKit
{
    public enum EventType
    {
        发放奖励,
        不发奖励,
        没有广告
    }

    public static class TJDK
    {
        public static GameObject GO;
    }

    public class TJSDKBase
    {
        public static readonly TJSDKBase Instance = new TJSDKBase();
        public string sharePath = "https://snakeballs.example/share";
        public bool paid;

        public void Setup()
        {
            if (TJDK.GO == null)
            {
                TJDK.GO = new GameObject("TJSDK");
            }
        }

        public void AnalyzeEvent(string eventName, Dictionary<string, string> parameters) => Debug.Log("event:" + eventName);
        public void CloseBanner() => Debug.Log("banner closed");

        public void PayAndroid(string price, string productName, string info, Action<bool> callback)
        {
            Debug.Log("pay " + price + " " + productName + ": " + (paid ? "paid" : "unpaid"));
            callback(paid);
        }

        public void Share(string title, string content, string imagePath, string url, Action<bool> callback, Action onClose)
        {
            Debug.Log("share " + imagePath + " " + url);
            callback(File.Exists(imagePath));
        }
    }

    public static class TJAds
    {
        public static EventType rewardOutcome = EventType.发放奖励;
        public static int normalShown;

        public class Param
        {
            public Dictionary<EventType, Action> cbi = new Dictionary<EventType, Action>();
        }

        public static void ShowReward(Param param)
        {
            Debug.Log("reward ad: " + rewardOutcome);
            param.cbi[rewardOutcome]();
        }

        public static void ShowNormal(Param param)
        {
            normalShown++;
            Debug.Log("interstitial ad shown");
        }
    }
}
