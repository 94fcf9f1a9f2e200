// Stand-in for Unity Ads (UnityEngine.Advertisements): not the SDK and no network. Like the SDK it loads its
// own ads, on Initialize and again after each show; a show prints one line naming the network and the ad.
using System;

namespace UnityEngine.Advertisements {

    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement {
        // the stand-in's switch: while it is on, Unity Ads has no ads
        public static bool noFill;
        public static string gameId = "UNITY_ADS_GAME_ID";
        static bool initialized;

        public static void Initialize (string gameId, bool testMode) {
            initialized = true;
        }

        public static bool IsReady () {
            return IsReady ("video");
        }

        // a shown ad is loaded again at once, so a placement is ready whenever the network has ads
        public static bool IsReady (string placementId) {
            return initialized && !noFill;
        }

        public static void Show () {
            Show ("video", null);
        }

        public static void Show (string placementId, ShowOptions options) {
            Console.WriteLine ("Unity Ads shows " + placementId);
            if (options != null && options.resultCallback != null) {
                options.resultCallback (ShowResult.Finished);
            }
        }
    }
}
