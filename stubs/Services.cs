// Stand-ins, not rebuilt, telling what they do through Debug.Log: the missing part of the Play Games
// plug-in with its sign-in and leaderboard service (and the engine's social interfaces it implements),
// the MoPub interstitial ad plug-in, Appboy analytics and the phone's native side (NativePlugin).
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    // The platform is its own local user.
    public class PlayGamesPlatform : ISocialPlatform, ILocalUser
    {
        public static bool DebugLogEnabled;
        private IPlayGamesClient m_client = PlayGamesClientFactory.GetPlatformPlayGamesClient();

        public ILocalUser localUser => this;
        public bool authenticated => m_client.IsAuthenticated();

        public void Authenticate(Action<bool> callback) => Client("Authenticate").Authenticate(callback);
        public void ReportScore(long score, string board, Action<bool> callback) => Client("ReportScore " + score + " to " + board).SubmitScore(board, score, callback);
        public void ShowLeaderboardUI(string lbId) => Client("ShowLeaderboardUI " + lbId).ShowLeaderboardUI(lbId);

        public static PlayGamesPlatform Activate() => (PlayGamesPlatform)(Social.Active = new PlayGamesPlatform());

        // Logs the call when DebugLogEnabled; gives the client.
        private IPlayGamesClient Client(string call)
        {
            if (DebugLogEnabled)
            {
                Debug.Log("[Play Games] " + call);
            }

            return m_client;
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    public interface IPlayGamesClient
    {
        void Authenticate(Action<bool> callback);
        bool IsAuthenticated();
        void SubmitScore(string lbId, long score, Action<bool> callback);
        void ShowLeaderboardUI(string lbId);
    }

    // The editor's: signs nobody in, reports nothing.
    public class DummyClient : IPlayGamesClient
    {
        public void Authenticate(Action<bool> callback) => callback(false);
        public bool IsAuthenticated() => false;
        public void SubmitScore(string lbId, long score, Action<bool> callback) => callback(false);
        public void ShowLeaderboardUI(string lbId) { }
    }
}

namespace GooglePlayGames.BasicApi.Multiplayer
{
    public class Invitation { }
}

namespace GooglePlayGames.Android
{
    // The phone's: sign-in succeeds; the service keeps each leaderboard's best score.
    public class AndroidClient : IPlayGamesClient
    {
        private static Dictionary<string, long> s_best = new();
        private bool m_authenticated;

        public bool IsAuthenticated() => m_authenticated;
        public void ShowLeaderboardUI(string lbId) => Debug.Log("Leaderboard " + lbId + ": best " + s_best.GetValueOrDefault(lbId));

        public void Authenticate(Action<bool> callback) => callback(m_authenticated = true);

        public void SubmitScore(string lbId, long score, Action<bool> callback)
        {
            s_best[lbId] = Math.Max(score, s_best.GetValueOrDefault(lbId));
            callback(true);
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
    }

    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }
}

public class MoPubAndroid
{
    private static string s_adUnitId;

    // Loads the ad, then messages the game as the plug-in's native side does.
    public static void requestInterstitalAd(string adUnitId)
    {
        s_adUnitId = adUnitId;
        Debug.Log("MoPub: interstitial " + adUnitId + " loaded");
        Camera.main.gameObject.SendMessage("AdDidFinishLoad");
    }

    public static void showInterstitalAd() => Debug.Log("MoPub: interstitial " + s_adUnitId + " shown");
}

public class NativePlugin
{
    public static NativePlugin NativeWrapper() => new NativePlugin();

    public void ShowMoreApps() => Debug.Log("NativePlugin: more apps page opens");
}

namespace Appboy
{
    public class AppboyBinding
    {
        public static void LogCustomEvent(string eventName) => Debug.Log("Appboy event: " + eventName);
    }
}
