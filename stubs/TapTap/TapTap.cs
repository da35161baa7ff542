// Stand-in for the TapTap SDK (sign-in, moments, analytics, review page): a plain stand-in with only
// the members this project calls. Sign-in always succeeds with a new account; what the SDK would show
// (the feed, a page, the review page) is written to TapCommon.History, and the moment callback is
// answered as the service answers it.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TapTap.Common;

namespace TapTap.Common
{
    public class TapException : Exception
    {
        public int code;
        public string message;

        public TapException(int code, string message) : base(message)
        {
            this.code = code;
            this.message = message;
        }
    }

    public static class TapCommon
    {
        /// <summary>What the SDK showed, one line a call.</summary>
        public static readonly List<string> History = new List<string>();

        public static void OpenReviewInTapTap(string appId, Action<bool> callback)
        {
            History.Add("Review " + appId);
            // Always reports success; the SDK reports whether the review page could be opened.
            callback(true);
        }
    }
}

namespace TapTap.Login
{
    public class AccessToken
    {
        public string accessToken;
        public string macKey;
    }

    public class Profile
    {
        public string unionid;
    }

    public static class TapLogin
    {
        static int accounts;
        static AccessToken current;

        public static string ClientId { get; private set; }
        public static bool IsSignedIn => current != null;

        public static void Init(string clientId) => ClientId = clientId;

        /// <summary>Signs in: a new account when signed out, else the signed-in one.</summary>
        public static Task<AccessToken> Login()
        {
            if (current == null)
            {
                accounts++;
                current = new AccessToken { accessToken = "tap-token-" + accounts, macKey = "tap-mac-" + accounts };
            }
            return Task.FromResult(current);
        }

        public static Task<Profile> FetchProfile() => current == null
            ? Task.FromException<Profile>(new TapException(401, "未登录"))
            : Task.FromResult(new Profile { unionid = "union-" + current.accessToken });

        public static void Logout() => current = null;
    }
}

namespace TapTap.Moment
{
    public enum Orientation
    {
        Default = -1,
        Portrait = 0,
        Landscape = 1,
    }

    public static class TapMomentConstants
    {
        public const string TapMomentPageShortCut = "shortcut";
        public const string TapMomentPageShortCutKey = "scene_id";
    }

    public static class TapMoment
    {
        static Action<int, string> callback;

        public static string ClientId { get; private set; }
        /// <summary>The unread notifications the feed holds.</summary>
        public static int UnreadCount;

        public static void Init(string clientId) => ClientId = clientId;

        public static void SetCallback(Action<int, string> callback) => TapMoment.callback = callback;

        public static void Open(Orientation orientation) => Show("Moment", 30000);

        public static void DirectlyOpen(Orientation orientation, string page, Dictionary<string, object> extras)
        {
            extras.TryGetValue(TapMomentConstants.TapMomentPageShortCutKey, out object sceneId);
            Show("Page " + page + " " + sceneId, 30000);
        }

        public static void Close() => Show("Close", 30100);

        public static void Close(string momentId, string commentId) => Show("Close " + momentId + "/" + commentId, 30100);

        public static void FetchNotification() => callback?.Invoke(20000, UnreadCount.ToString());

        static void Show(string what, int code)
        {
            TapCommon.History.Add(what);
            callback?.Invoke(code, what);
        }
    }
}

namespace TapTap.TapDB
{
    public static class TapDB
    {
        public static string ClientId { get; private set; }
        public static string ChannelId { get; private set; }
        public static string GameVersion { get; private set; }
        public static bool AdvertiserIdCollection { get; private set; } = true;

        /// <summary>
        /// enableLog is ignored here; in the TapDB SDK it turns on the SDK's logging.
        /// </summary>
        public static void Init(string clientID, string channelID, string gameVersion, bool enableLog)
        {
            ClientId = clientID;
            ChannelId = channelID;
            GameVersion = gameVersion;
        }

        public static void AdvertiserIDCollectionEnabled(bool enabled) => AdvertiserIdCollection = enabled;
    }
}
