/*
 * Drives SDKManager the way the host does: each test gets a fresh instance whose constructor
 * clears the previous manager, the channel, the key and the platform, then captures the console.
 * Helpers add the component to a new GameObject, set its private fields by reflection, send it
 * Start and read back the printed lines. Each assertion compares those lines, the activity calls
 * the stub prints and SDKManager's own log lines, with the expected calls for the setup.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// SDKManager driven as the host drives it, with what the engine stand-in prints read back. One
// class, so the shared console and SDKManager.Ins are not raced.
public class SDKManagerTests
{
    /// <summary>
    /// Slot 101 is the slot ShowReward asks for (showRewardVideo(101) below), so only this payload
    /// counts as a reward completion; slot 2 is any other slot.
    /// </summary>
    private const string RewardSlot = "{\"param\":\"101\"}";
    private const string OtherSlot = "{\"param\":\"2\"}";
    private readonly StringWriter _out = new StringWriter();

    /// <summary>
    /// xUnit builds a new instance for each test, so this runs before every test.
    /// </summary>
    public SDKManagerTests()
    {
        // Uses the implicit bool, which is false for null and for a manager whose GameObject was
        // already removed from the live list.
        if (SDKManager.Ins)
        {
            // Removes the old object so GameObject.Find("SDKManager") cannot return a manager left
            // over from an earlier test.
            UnityEngine.Object.DestroyImmediate(SDKManager.Ins.gameObject);
        }
        // Cleared so the next Awake binds as the first instance instead of destroying itself, as
        // the second one does in the Awake test.
        SDKManager.Ins = null;
        Environment.SetEnvironmentVariable("CHANNEL", null);
        Input.keyDown = KeyCode.None;
        Application.platform = RuntimePlatform.Android;
        Console.SetOut(_out);
    }

    /// <summary>
    /// A misspelt field name makes GetField return null, and the SetValue call then throws
    /// NullReferenceException.
    /// </summary>
    private static void Set(SDKManager sdk, string field, object value) =>
        typeof(SDKManager).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(sdk, value);

    private static SDKManager Added(SDKType type)
    {
        var sdk = new GameObject("Scene").AddComponent<SDKManager>();
        Set(sdk, "m_SDKType", type);
        return sdk;
    }

    private SDKManager Started(SDKType type)
    {
        var sdk = Added(type);
        // Start runs through SendMessage, just as the host sends it.
        sdk.gameObject.SendMessage("Start");
        // Drops what Start printed (getChannel and any init calls), so a test sees only its own
        // output.
        Lines();
        return sdk;
    }

    // What was printed since the last look.
    private string[] Lines()
    {
        var lines = _out.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries);
        // Empties the buffer so the next call returns only newer lines.
        _out.GetStringBuilder().Clear();
        return lines;
    }

    private static void Frames(SDKManager sdk, int count)
    {
        for (var frame = 0; frame < count; frame++)
        {
            sdk.gameObject.SendMessage("Update");
        }
    }

    [Fact]
    public void Awake_BindsByName_AndASecondDestroysItself()
    {
        var first = new GameObject("Main Camera").AddComponent<SDKManager>();
        var second = new GameObject("Other").AddComponent<SDKManager>();
        Assert.Equal("SDKManager", first.name);
        Assert.Same(first, SDKManager.Ins);
        // The second instance's object is gone from the live list, so it converts to false.
        Assert.False(second);
        Assert.Same(first.gameObject, GameObject.Find("SDKManager"));
    }

    /// <summary>
    /// Only oppo sets up slots after getChannel; vivo gets no init call, and NONE does not even ask
    /// for the channel.
    /// </summary>
    [Theory]
    [InlineData(SDKType.AD, "oppo", "getChannel()|ZHIZXN|initBanner(\"421152\", \"\", 10, -1)" +
        "|initNativeInterstitialAd(\"NativeStyle1_421150\", \"\", 1, -1)" +
        "|initNativeInterstitialAd(\"NativeStyle1_421151\", \"15102\", 2, -1)|initRewardVideo(\"421149\", \"\", 101, -1)")]
    [InlineData(SDKType.AD, "vivo", "getChannel()")]
    [InlineData(SDKType.NONE, "oppo", "")]
    public void Start_SetsUpTheAdSlotsOfTheChannel(SDKType type, string channel, string calls)
    {
        Environment.SetEnvironmentVariable("CHANNEL", channel);
        Added(type).gameObject.SendMessage("Start");
        Assert.Equal(calls, string.Join("|", Lines()));
    }

    [Fact]
    public void RequestAds_CallsTheActivityMethodOfEachType_OnlyWithAds()
    {
        var sdk = Started(SDKType.AD);
        // In AdType's order.
        var calls = ("showBanner(3) closeBanner(3) showNativeBanner(3) closeNativeBanner(3) showInterstitialAd(3) " +
            "showRewardVideo(3) showFullVideo(3) showNativeInterstitialAd(3) showMultipleNativeInterstitialAd(3) " +
            "showSplashAd()").Split(' ');
        foreach (var type in Enum.GetValues<AdType>())
        {
            sdk.RequestAds(type, 3);
            Assert.Equal(new[] { "OnAdShow------Type: " + type + " Param: 3", calls[(int)type] }, Lines());
        }

        // Switching to NONE after Start leaves only SDKManager's own log line.
        Set(sdk, "m_SDKType", SDKType.NONE);
        sdk.RequestAds(AdType.ShowBanner, 3);
        Assert.Equal(new[] { "OnAdShow------Type: ShowBanner Param: 3" }, Lines());
    }

    [Fact]
    public void OutsideAndroid_StartAndRequestsCallNoActivity()
    {
        Environment.SetEnvironmentVariable("CHANNEL", "oppo");
        Application.platform = RuntimePlatform.WindowsEditor;
        var sdk = Added(SDKType.AD);
        // On Android this would make QuitByType call onQuitGame; here nothing reaches the
        // activity.
        Set(sdk, "_isQuitBySDK", true);
        sdk.gameObject.SendMessage("Start");
        sdk.ShowReward(() => { });
        sdk.JumpAndroid(2);
        sdk.ShowToast("hi");
        sdk.QuitByType();
        Assert.Equal(new[] { "OnAdShow------Type: ShowReward Param: 101" }, Lines());
    }

    [Fact]
    public void BannerRefresh_ShowsAgainEveryThirtySeconds_UntilPaused()
    {
        var sdk = Started(SDKType.AD);
        sdk.SetBannerRefreshState(false);
        Assert.Contains("showBanner(0)", Lines());
        // With 10 s a frame, the third frame reaches 30 s and shows the banner again; two more
        // frames (20 s) are too few.
        Time.deltaTime = 10;
        Frames(sdk, 2);
        Assert.Empty(Lines());
        Frames(sdk, 1);
        Assert.Contains("showBanner(0)", Lines());
        Frames(sdk, 2);
        Assert.Empty(Lines());

        // Pausing closes the banner, and 10 frames (100 s) then bring no new show.
        sdk.SetBannerRefreshState(true);
        Assert.Contains("closeBanner(0)", Lines());
        Frames(sdk, 10);
        Assert.Empty(Lines());
    }

    [Fact]
    public void ShowReward_GrantsTheNewestActionOnce_OnRewardSlotCompletion()
    {
        var sdk = Started(SDKType.AD);
        var granted = "";
        // A null action starts no video and prints nothing.
        sdk.ShowReward(null);
        Assert.Empty(Lines());
        sdk.ShowReward(() => granted += "old");
        // The later action replaces the earlier one, so only "new" is granted.
        sdk.ShowReward(() => granted += "new");
        Assert.Contains("showRewardVideo(101)", Lines());

        var java = GameObject.Find("SDKManager");
        java.SendMessage("onAdComplete", OtherSlot);
        Assert.Equal("", granted);
        java.SendMessage("onAdComplete", RewardSlot);
        Assert.Equal("new", granted);
        Assert.Contains("发放奖励", Lines());
        // The action was spent, so a second completion grants nothing and logs the checked line.
        java.SendMessage("onAdComplete", RewardSlot);
        Assert.Equal("new", granted);
        Assert.Contains("回调为空", Lines());
    }

    [Fact]
    public void ShowReward_WithoutAds_GrantsAtOnce()
    {
        var sdk = Started(SDKType.NONE);
        var granted = 0;
        // Without an ad SDK the action runs at once and nothing is printed.
        sdk.ShowReward(() => granted++);
        Assert.Equal(1, granted);
        Assert.Empty(Lines());
    }

    [Theory]
    [InlineData(RewardSlot, "|showToast(\"暂无广告资源\")")]
    [InlineData(OtherSlot, "")]
    public void OnAdFailed_TellsThePlayerOnlyForTheRewardSlot(string payload, string toast)
    {
        Started(SDKType.AD);
        GameObject.Find("SDKManager").SendMessage("onAdFailed", payload);
        Assert.Equal("WDunity_onAdFailed:" + payload + toast, string.Join("|", Lines()));
    }

    [Fact]
    public void OtherCallbacks_AreLogged()
    {
        Started(SDKType.AD);
        foreach (var callback in new[] { "onAdReady", "onAdClose", "onAdShow", "onAdClick" })
        {
            GameObject.Find("SDKManager").SendMessage(callback, RewardSlot);
            Assert.Equal(new[] { "WDunity_" + callback + ":" + RewardSlot }, Lines());
        }
    }

    /// <summary>
    /// Escape with back handling on quits through Application.Quit, or through the activity's
    /// onQuitGame when quitting is left to the SDK; no key, or back handling off, quits nothing.
    /// </summary>
    [Theory]
    [InlineData(true, false, KeyCode.Escape, "Application.Quit(): the player quits")]
    [InlineData(true, true, KeyCode.Escape, "onQuitGame()")]
    [InlineData(true, false, KeyCode.None, "")]
    [InlineData(false, false, KeyCode.Escape, "")]
    public void BackKey_QuitsByType(bool onBackPressed, bool quitBySdk, KeyCode key, string quit)
    {
        var sdk = Started(SDKType.AD);
        Set(sdk, "_isOnBackPressed", onBackPressed);
        Set(sdk, "_isQuitBySDK", quitBySdk);
        Input.keyDown = key;
        Frames(sdk, 1);
        Assert.Equal(quit, string.Join("|", Lines()));
    }

    [Fact]
    public void JumpAndToast_CallTheActivity()
    {
        var sdk = Started(SDKType.AD);
        sdk.JumpAndroid(2);
        sdk.ShowToast("hi");
        Assert.Equal(new[] { "jump(2)", "showToast(\"hi\")" }, Lines());
    }
}
