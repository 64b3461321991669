// The host's part, on the engine stand-in: the scene, the frames and the Java side's calls by name.
using System.Reflection;
using UnityEngine;

var root = new GameObject("GameRoot");
var sdk = root.AddComponent<SDKManager>();
typeof(SDKManager).GetField("m_SDKType", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(sdk, SDKType.AD);
root.SendMessage("Start");

sdk.ShowReward(() => Debug.Log("reward: 100 coins"));
GameObject.Find("SDKManager").SendMessage("onAdComplete", "{\"param\":\"101\"}");

sdk.SetBannerRefreshState(false);
Time.deltaTime = 0.5f;
for (var frame = 0; frame < 60; frame++)
{
    root.SendMessage("Update");
}

Input.keyDown = KeyCode.Escape;
root.SendMessage("Update");
