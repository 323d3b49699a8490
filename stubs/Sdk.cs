/*
 * Stand-ins for the outside services the game calls, which are not rebuilt here:
 * - AndroidJavaClass/AndroidJavaObject: Unity's bridge to the Android activity. The activity
 *   prints each call; a call that names a method to answer is answered on a later frame through
 *   SendMessage on the object the calls name (the name given to sdkInit, or ShowVideo's own second
 *   argument), as the native side does: ads and videos report "true", billing answers PaymentFail
 *   (unpaid), sdkQuit answers unityQuit.
 * - UmengSDK: the analytics SDK; it prints each event.
 * - ByteDance.Union ad results: empty classes, enough for the SDK's listener interfaces.
 */
using System;
using UnityEngine;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        static string sReceiver;

        public void Call(string methodName, params object[] args)
        {
            Console.WriteLine("[Android] {0}({1})", methodName, string.Join(", ", args));
            switch (methodName)
            {
                case "sdkInit":
                    sReceiver = (string)args[0];
                    break;
                case "ShowVideo":
                    Answer((string)args[2], "true", (string)args[1]);
                    break;
                case "ShowVideoAd":
                    Answer((string)args[1], "true");
                    break;
                case "ShowAds":
                    Answer((string)args[0], "true");
                    break;
                case "Payment":
                    Answer("PaymentFail", "fail");
                    break;
                case "sdkQuit":
                    Answer("unityQuit", "");
                    break;
            }
        }

        public T Call<T>(string methodName, params object[] args)
        {
            Console.WriteLine("[Android] {0}({1})", methodName, string.Join(", ", args));
            return default(T);
        }

        static void Answer(string method, string answer, string receiver = null)
        {
            if (string.IsNullOrEmpty(method)) { return; }
            receiver = receiver ?? sReceiver;
            EngineHost.Later(() =>
            {
                var go = GameObject.Find(receiver);
                if (go != null) { go.SendMessage(method, answer); }
            });
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) { }

        public T GetStatic<T>(string fieldName) where T : AndroidJavaObject, new()
        {
            return new T();
        }
    }
}

public class UmengSDK
{
    public static UmengSDK Instance { get; } = new UmengSDK();

    public void StartLevel(int level) { Console.WriteLine("[Umeng] StartLevel " + level); }
    public void FinishLevel(int level) { Console.WriteLine("[Umeng] FinishLevel " + level); }
    public void FailLevel(int level) { Console.WriteLine("[Umeng] FailLevel " + level); }
    public void Event(string eventId) { Console.WriteLine("[Umeng] Event " + eventId); }
}

namespace ByteDance.Union
{
    public sealed class SplashAd { }
    public sealed class BannerAd { }
    public sealed class DrawFeedAd { }
    public sealed class ExpressAd { }
    public sealed class FeedAd { }
    public sealed class FullScreenVideoAd { }
    public sealed class ExpressFullScreenVideoAd { }
    public sealed class InteractionAd { }
    public sealed class NativeAd { }
    public sealed class RewardVideoAd { }
    public sealed class ExpressRewardVideoAd { }
}
