/*
 * Bridges a Unity game to an Android ad and channel SDK by calling methods on the current activity
 * and reacting to callback messages. A single persistent instance is kept. On Android, Start reads
 * the channel and, for the "oppo" channel, registers the banner, interstitial and reward ad slots.
 * RequestAds turns an AdType into an activity call. Reward requests carry param 101, and
 * completion or failure callbacks with that param either grant the stored reward or show a toast.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SDKManager : MonoBehaviour
{
    /// <summary>
    /// The one live instance, set in Awake. Any later copy destroys itself.
    /// </summary>
    public static SDKManager Ins = null;
    private AndroidJavaClass _ac = null;
    private AndroidJavaObject _ao = null;
    private string _channel = null;
    private Action _rewardAction = null;
    [Tooltip("当前SDK状态")] [SerializeField] private SDKType m_SDKType;
    [Tooltip("是否开启广告展示Debug")] [Space(10)] [SerializeField] private bool _isDebug = true;
    [Tooltip("是否开启自动刷新Banner")] [Space(10)] [SerializeField] private bool _isRefreshBanner = false;
    [Tooltip("默认的Banner刷新时间")] [SerializeField] private float _defaultRefreshTime = 30;
    private float _curRefreshTime = 0;
 
    [Tooltip("是否使用渠道原生返回")] [SerializeField] private bool _isQuitBySDK = false;
    [Tooltip("是否响应Android返回键")] [Space(10)] [SerializeField] private bool _isOnBackPressed = true;

    private SDKManager()
    {
    }
    
    /// <summary>
    /// The name is set before the duplicate check, so even a copy that is about to be destroyed
    /// gets renamed.
    /// </summary>
    private void Awake()
    {
        this.name = nameof(SDKManager);
        if (Ins)
        {
            DestroyImmediate(gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);
        Ins = this;
    }

    private void Start()
    {
        if (m_SDKType == SDKType.NONE)
        {
            return;
        }

        // Outside Android _ao stays null: the channel reads as default and calls into the activity
        // are skipped.
        if (Application.platform == RuntimePlatform.Android)
        {
            _ac = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            _ao = _ac.GetStatic<AndroidJavaObject>("currentActivity");
        }

        _channel = GetChannel();
        // This branch needs _ao to be set: GetChannel returns "default" whenever _ao is null, so
        // the unguarded calls inside InitializeAds are reached only on Android.
        if (_channel.Equals("oppo"))
        {
            Debug.Log("ZHIZXN");
            InitializeAds("initBanner", "421152", "", 10, -1);
            InitializeAds("initNativeInterstitialAd", "NativeStyle1_421150", "", 1, -1);
            InitializeAds("initNativeInterstitialAd", "NativeStyle1_421151", "15102", 2, -1);
            InitializeAds("initRewardVideo", "421149", "", 101, -1);
        }
    }

    private void Update()
    {
        if (_isOnBackPressed && Input.GetKeyDown(KeyCode.Escape))
        {
            QuitByType();
        }
        
        // Each time the timer reaches _defaultRefreshTime, the banner is shown again and the timer
        // resets. With the default of 30, that happens about every 30 seconds.
        if (_isRefreshBanner)
        {
            _curRefreshTime += Time.deltaTime;
            if (_curRefreshTime >= _defaultRefreshTime)
            {
                SetBannerRefreshState(false);
            }
        }
    }

    /// <summary>
    /// Passes the slot id, the extra id, a param code and a limit straight to the activity method
    /// named by Method. It does nothing unless the SDK type is AD.
    /// </summary>
    private void InitializeAds(string Method, string adId, string openId, int param, int limit)
    {
        if (m_SDKType != SDKType.AD)
        {
            return;
        }
        _ao.Call(Method, adId, openId, param, limit);
    }
    
    private void InitializeAds(string Method, string[] adIds, string openId, int param, int limit)
    {
        if (m_SDKType != SDKType.AD)
        {
            return;
        }
        _ao.Call(Method, adIds, openId, param, limit);
    }
    
    /// <summary>
    /// The debug log is written even when SDKType is not AD or when off Android, so call sites can
    /// be traced in the editor. Unmatched AdType values fall through silently.
    /// </summary>
    public void RequestAds(AdType Type, int param)
    {
        if (_isDebug)
        {
            Debug.Log("OnAdShow------Type: " + Type.ToString() + " Param: " + param.ToString());
        }
        if (m_SDKType != SDKType.AD || _ao == null)
        {
            return;
        }
        if (Type == AdType.ShowBanner)
        {
            _ao.Call("showBanner", param);
        }
        else if (Type == AdType.CloseBanner)
        {
            _ao.Call("closeBanner", param);
        }
        else if (Type == AdType.ShowNativeBanner)
        {
            _ao.Call("showNativeBanner", param);
        }
        else if (Type == AdType.CloseNativeBanner)
        {
            _ao.Call("closeNativeBanner", param);
        }
        else if (Type == AdType.ShowInterstitialAd)
        {
            _ao.Call("showInterstitialAd", param);
        }
        else if (Type == AdType.ShowReward)
        {
            _ao.Call("showRewardVideo", param);
        }
        else if (Type == AdType.ShowFullScreenVideo)
        {
            _ao.Call("showFullVideo", param);
        }
        else if (Type == AdType.ShowNativeInterstitialAd)
        {
            _ao.Call("showNativeInterstitialAd", param);
        }
        else if (Type == AdType.ShowMultipleNativeInterstitialAd)
        {
            _ao.Call("showMultipleNativeInterstitialAd", param);
        }
        else if (Type == AdType.ShowSplashAd)
        {
            // The splash call is the only one that sends no param.
            _ao.Call("showSplashAd");
        }
    }

    /// <summary>
    /// Waits the given seconds, then shows the banner and starts the automatic refresh timer from
    /// zero.
    /// </summary>
    private IEnumerator InitShowBanner(float delay)
    {
        yield return new WaitForSeconds(delay);
        RequestAds(AdType.ShowBanner, 0);
        _isRefreshBanner = true;
        _curRefreshTime = 0;
    }

    /// <summary>
    /// A pause closes the banner and stops the timer. Any other call shows the banner again and
    /// restarts the countdown.
    /// </summary>
    public void SetBannerRefreshState(bool pause)
    {
        if (pause)
        {
            RequestAds(AdType.CloseBanner, 0);
            _isRefreshBanner = false;
            _curRefreshTime = 0;
        }
        else
        {
            RequestAds(AdType.ShowBanner, 0);
            _isRefreshBanner = true;
            _curRefreshTime = 0;
        }
    }

    /// <summary>
    /// A null action is ignored. Outside AD mode the reward is granted right away. In AD mode the
    /// action is held until the SDK reports completion, and a second call before then replaces it.
    /// </summary>
    public void ShowReward(Action value)
    {
        if (value == null)
        {
            return;
        }
        if (m_SDKType == SDKType.AD)
        {
            _rewardAction = value;
            RequestAds(AdType.ShowReward, 101);
        }
        else
        {
            value();
        }
    }

    /// <summary>
    /// The action is cleared after it runs, so a repeated completion message grants nothing more
    /// and logs instead.
    /// </summary>
    private void OnRewardCallBack()
    {
        if (_rewardAction == null)
        {
            Debug.Log("回调为空");
            return;
        }
        Debug.Log("发放奖励");
        _rewardAction();
        _rewardAction = null;
    }

    private void TD_Event(string id, string des)
    {
        _ao?.Call("tdEvent", id, des);
    }

    public void JumpAndroid(int type)
    {
        _ao?.Call("jump",type);
    }
    
    /// <summary>
    /// Returns "default" when no SDK is active or off Android. Otherwise it uses the channel string
    /// that the activity returns.
    /// </summary>
    private string GetChannel()
    {
        if (m_SDKType == SDKType.NONE || _ao == null)
        {
            return "default";
        }
        return _ao.Call<string>("getChannel");
    }

    public void ShowToast(string msg)
    {
        _ao?.Call("showToast", msg);
    }
    
    /// <summary>
    /// When _isQuitBySDK is set and _ao is null (off Android), nothing happens.
    /// </summary>
    public void QuitByType()
    {
        if (_isQuitBySDK)
        {
            _ao?.Call("onQuitGame");
        }
        else
        {
            Application.Quit();
        }
    }
    
    private void onAdReady(object obj)
    {
        Debug.Log("WDunity_onAdReady:" + obj.ToString());
    }
    
    private void onAdClose(object obj)
    {
        Debug.Log("WDunity_onAdClose:" + obj.ToString());
    }

    private void onAdShow(object obj)
    {
        Debug.Log("WDunity_onAdShow:" + obj.ToString());
    }
    
    /// <summary>
    /// The payload is parsed as CallBackInfo JSON. A failure with param "101", the reward code,
    /// shows a toast to the player.
    /// </summary>
    private void onAdFailed(object obj)
    {
        Debug.Log("WDunity_onAdFailed:" + obj.ToString());
        var callBackInfo = JsonUtility.FromJson<CallBackInfo>(obj.ToString());
        if (callBackInfo.param == "101")
        {
            ShowToast("暂无广告资源");
        }
    }
    
    private void onAdClick(object obj)
    {
        Debug.Log("WDunity_onAdClick:" + obj.ToString());
    }
    
    /// <summary>
    /// A completion with param "101" matches the reward request sent by ShowReward and grants the
    /// pending reward. Other completions are only logged.
    /// </summary>
    private void onAdComplete(object obj)
    {
        Debug.Log("完成回调");
        Debug.Log("WDunity_onAdComplete:" + obj.ToString());
        var callBackInfo = JsonUtility.FromJson<CallBackInfo>(obj.ToString());
        if (callBackInfo.param == "101")
        {
            Debug.Log("奖励回调");
            OnRewardCallBack();
        }
    }
}
