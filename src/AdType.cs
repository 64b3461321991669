/// <summary>
/// The ad requests that RequestAds turns into calls on the Android activity.
/// </summary>
public enum AdType
{
    ShowBanner,
    CloseBanner,
    ShowNativeBanner,
    CloseNativeBanner,
    ShowInterstitialAd,
    ShowReward,
    ShowFullScreenVideo,
    ShowNativeInterstitialAd,
    ShowMultipleNativeInterstitialAd,
    ShowSplashAd
}
