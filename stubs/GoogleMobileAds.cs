// Stand-in for Google Mobile Ads (AdMob, GoogleMobileAds.Api): not the SDK and no network. A load makes an ad
// ready, a show prints one line naming the network and the ad and uses that ad up.
using System;

namespace GoogleMobileAds.Api {

    public class AdRequest {
        // the stand-in's switch: while it is on, AdMob has no ads
        public static bool noFill;

        public class Builder {
            public AdRequest Build () {
                return new AdRequest ();
            }
        }
    }

    public enum AdSize { SmartBanner }

    public enum AdPosition { Bottom }

    public class Reward : EventArgs {
        public string Type;
        public double Amount;
    }

    public class AdFailedToLoadEventArgs : EventArgs {
        public string Message;
    }

    public class Ad {
        protected string adUnitId;
        bool loaded;

        protected void Load (string id) {
            adUnitId = id;
            loaded = true;
        }

        public bool IsLoaded () {
            return loaded && !AdRequest.noFill;
        }

        public bool Show () {
            if (!IsLoaded ()) {
                return false;
            }
            loaded = false;
            Console.WriteLine ("AdMob shows " + GetType ().Name + " " + adUnitId);
            return true;
        }

        public void Destroy () {
            loaded = false;
        }
    }

    public class BannerView : Ad {
        public BannerView (string adUnitId, AdSize adSize, AdPosition position) {
            this.adUnitId = adUnitId;
        }

        /// <summary>
        /// Here loading only marks the banner ready and it appears at Show, unlike the SDK, which
        /// displays a loaded banner by itself.
        /// </summary>
        public void LoadAd (AdRequest request) {
            Load (adUnitId);
        }
    }

    public class InterstitialAd : Ad {
        public InterstitialAd (string adUnitId) {
            this.adUnitId = adUnitId;
        }

        public void LoadAd (AdRequest request) {
            Load (adUnitId);
        }
    }

    public class RewardBasedVideoAd : Ad {
        public static RewardBasedVideoAd Instance = new RewardBasedVideoAd ();
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        public void LoadAd (AdRequest request, string adUnitId) {
            Load (adUnitId);
            if (AdRequest.noFill && OnAdFailedToLoad != null) {
                OnAdFailedToLoad (this, new AdFailedToLoadEventArgs { Message = "AdMob has no ad for " + adUnitId });
            }
        }

        public new void Show () {
            if (base.Show () && OnAdRewarded != null) {
                // Always type reward, amount 1 here; the SDK reports the ad unit's own reward.
                OnAdRewarded (this, new Reward { Type = "reward", Amount = 1 });
            }
        }
    }
}
