using UnityEngine;
using GoogleMobileAds.Api;
using UnityEngine.Advertisements;
using System;

public class AdsManager : MonoBehaviour
{
	private static string bannerAdUnitId = "ca-app-pub-XXXXXXXXXXXXXXXX/BANNER_AD_UNIT_ID";
	private static string interstitialAdUnitId = "ca-app-pub-XXXXXXXXXXXXXXXX/INTERSTITIAL_AD_UNIT_ID";
	private static string rewardbasedAdUnitId = "ca-app-pub-XXXXXXXXXXXXXXXX/REWARDBASED_AD_UNIT_ID";

	public static AdsManager adsManagerObj;
	private static bool created = false, tryingOtherAd = false;
	private static bool UNITY_AD_TEST_MODE = false;

	private static BannerView admobBannerView;
	private static InterstitialAd admobInterstitial;
	private static RewardBasedVideoAd admobRewardbased;

	private static AdRequest admobBannerRequest;
	private static AdRequest admobInterstitialRequest;
	private static AdRequest admobRewardbasedRequest;

	private AdsManager(){
	}

	public static void Init(){
		if (!created) {
			adsManagerObj = new AdsManager();
			created = true;
			Advertisement.Initialize(Advertisement.gameId, UNITY_AD_TEST_MODE);

			RequestAdmobBanner();
			RequestAdmobInterstitial();
			RequestAdmobRewardbased();
		}
	}

	// Use this for initialization
	void Start () {
	}

	// Update is called once per frame
	void Update () {
	}

	//unity 인터스티셜 보여주기. 연속으로 보여주면 밴 먹는대;;
	public bool ShowUnityAd(){
		if (Advertisement.IsReady ()) {
			Advertisement.Show ();
			return true;
		} else
			return false;
	}

	//unity rewarded video 보여주기. 보여줬으면 true, 오류 등으로 못 보여줬으면 false
	public bool ShowRewardedUnityAd(){
		if (Advertisement.IsReady ("rewardedVideo")) {
			ShowOptions so = new ShowOptions { resultCallback = UnityRewardedShowResultHandler };
			Advertisement.Show ("rewardedVideo", so);
			return true;
		} else {
			//failed!
			if (!tryingOtherAd) {
				tryingOtherAd = true;
				bool result = ShowAdmobRewardbased ();
				tryingOtherAd = false;
				return result;
			} else
				return false;
		}
	}

	private void UnityRewardedShowResultHandler(ShowResult result){
		switch (result) {
		case ShowResult.Finished:
			break;
		case ShowResult.Skipped:
			break;
		case ShowResult.Failed:
			break;
		}
	}

	private static void RequestAdmobBanner(){
		string adUnitId = bannerAdUnitId;

		admobBannerView = new BannerView(adUnitId, AdSize.SmartBanner, AdPosition.Bottom);

		AdRequest.Builder builder = new AdRequest.Builder();
		admobBannerRequest = builder.Build();

		admobBannerView.LoadAd(admobBannerRequest);
		admobBannerView.Show();	//this doesn't mean show ad! can call show before load for ad set
	}

	private static void RequestAdmobInterstitial(){
		string adUnitId = interstitialAdUnitId;

		admobInterstitial = new InterstitialAd(adUnitId);

		AdRequest.Builder builder = new AdRequest.Builder();
		admobInterstitialRequest = builder.Build();

		admobInterstitial.LoadAd (admobInterstitialRequest);
	}

	private static void RequestNewAdmobInterstitial(){
		string adUnitId = interstitialAdUnitId;

		//to reuse a InterstitialAd element, you should create and load it new!
		if (admobInterstitial != null)
			admobInterstitial.Destroy ();	//to destroy already loading request
		admobInterstitial = new InterstitialAd(adUnitId);
		admobInterstitial.LoadAd (admobInterstitialRequest);
	}

	//interstitial 보여주기. 보여줬으면 true, 오류 등으로 못 보여줬으면 false.
	public bool ShowAdmobInterstitial(){
		if (admobInterstitial.IsLoaded ()) {
			admobInterstitial.Show ();
			RequestNewAdmobInterstitial ();
			return true;
		} else
			return false;
	}

	private static void RequestAdmobRewardbased(){
		string adUnitId = rewardbasedAdUnitId;

		admobRewardbased = RewardBasedVideoAd.Instance;

		AdRequest.Builder builder = new AdRequest.Builder();
		admobRewardbasedRequest = builder.Build();


		admobRewardbased.LoadAd(admobRewardbasedRequest, adUnitId);


		admobRewardbased.OnAdRewarded += AdmobRewardedShowResultHandler;
		admobRewardbased.OnAdFailedToLoad += AdmobRewardedFailHandler;
	}

	private static void AdmobRewardedFailHandler(object sender, AdFailedToLoadEventArgs args){
		print (args.Message);
	}

	//보상 체크
	private static void AdmobRewardedShowResultHandler(object sender, Reward args){
		string type = args.Type;	//for future...
		double amount = args.Amount;
	}

	//rewarded video 보여주기. 보여줬으면 true, 오류 등으로 못 보여줬으면 false
	public bool ShowAdmobRewardbased(){
		if (admobRewardbased.IsLoaded ()) {
			admobRewardbased.Show ();
			//to enable another show
			admobRewardbased.LoadAd (admobRewardbasedRequest, rewardbasedAdUnitId);
			return true;
		} else {
			//failed!
			if (!tryingOtherAd) {
				tryingOtherAd = true;
				bool result = ShowRewardedUnityAd ();
				tryingOtherAd = false;
				return result;
			} else
				return false;
		}
	}
}
