/*
 * Connects the game to an Android ad layer. On Awake it registers a callback proxy with the
 * current activity and requests switches from a server, copying them into Const flags. When that
 * request ends, checkInit sends one init command to native code. Public show and hide calls
 * serialize a command dictionary to JSON for the activity and keep one pending success callback.
 * Native replies come back through ExActivityListener into ReceiveJavaMessage, which fires that
 * callback when a close message carries flag "1".
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Newtonsoft.Json;
using UnityEngine;
using System;
using LitJson;

public class AdsManagerInfo:MonoBehaviour
{
    /// <summary>
    /// When false, no Android objects are created, and sendToNative answers show-video commands
    /// itself with a successful close reply, so rewards are granted at once.
    /// </summary>
    private bool hasAd = true;
    static AdsManagerInfo managerInfo;

    /// <summary>
    /// Set in Awake, and ExActivityListener routes native replies through it, so it is null until
    /// this component has woken.
    /// </summary>
    public static AdsManagerInfo Instance { get;  set; }
    private AndroidJavaClass jc;
    private AndroidJavaObject jo;

    private string command;

    /// <summary>
    /// Holds only the latest callback: each show or hide call replaces it, and ReceiveVideoReward
    /// clears it after invoking it once.
    /// </summary>
    private event Action onRewardedSuccessful;

    private String receiveInfo;

    void Awake()
    {
        Instance = this;
        StartCoroutine("RequestServer");
        if (hasAd)
        {
            jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
            // Registers the proxy whose sendToUnity the native side calls with its replies, which
            // feeds ReceiveJavaMessage.
            jo.Call("setListener", new ExActivityListener());
        }
    }

    bool hasInit;

    public IEnumerator RequestServer()
    {
        WWWForm form = new WWWForm();
        form.AddField("gameid", Const.GAME_ID);
        form.AddField("platid", Const.PLAT_ID);
        form.AddField("versionnumber", Const.VERSION_CODE);
        WWW www = new WWW("https://game.example/s/SwitchingState.aspx", form);
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            string resultStr = www.text;
            Debug.Log("==================="+resultStr);
            // The body is parsed twice: first as a JSON string literal, then its contents as a
            // JSON object. The cast to string throws if the server returns a bare object.
            var jsonObj = JsonMapper.ToObject((string)JsonConvert.DeserializeObject(resultStr));
            // status must be a string holding a number. Status "1" turns ads on; any other value
            // leaves Const.adShow and the other flags untouched.
            if (jsonObj.ContainsKey("status") && Convert.ToInt32((string)jsonObj["status"]) == 1)
            {
                Const.adShow = true;
                if (jsonObj.ContainsKey("data"))
                {
                    // Each entry under data is keyed by a numeric string. Its own status "1"
                    // switches the matching Const flag on and any other number switches it off;
                    // absent keys keep their current values.
                    var data = JsonMapper.ToObject(jsonObj["data"].ToJson());

                    if (data.ContainsKey("1002"))
                    {
                        Const.permanent_banner = Convert.ToInt32((string)data["1002"]["status"]) == 1;
                    }
                    if (data.ContainsKey("1011"))
                    {
                        if(Convert.ToInt32((string)data["1011"]["status"]) == 1)
                        {
                            Const.forceToExit = true;
                        }else
                        {
                            Const.forceToExit = false;
                        }
                    }
                    if (data.ContainsKey("1014"))
                    {
                        if (Convert.ToInt32((string)data["1014"]["status"]) == 1)
                        {
                            Const.autoVedio = true;
                        }
                        else
                        {
                            Const.autoVedio = false;
                        }
                    }
                }
            }
        }
        else
        {
            Debug.Log(www.error);
        }
        // Runs after both the success and the error branch, so native init still happens when the
        // server is unreachable, with forceToExit at its prior value.
        checkInit();
    }

    void checkInit()
    {
        Debug.Log("=================================="+"checkInit "+hasInit.ToString());
        if (!hasInit)
        {
            hasInit = true;
            Dictionary<string, string> mes = new Dictionary<string, string>();
            mes.Add("cmd", Const.NATIVE_CMD_INIT_AD.ToString());
            // Sent as "1" or "0", which is why this must follow the server response that may have
            // set forceToExit.
            mes.Add("exit", Const.forceToExit? "1": "0");
            sendToNative(mes);
        }
    }

    void OnEnable()
    {

    }

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // Unity reports the Android back button as Escape, so pressing back quits the app.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }
    }

    //--------------------------------------------------消息发送和接收----------------------------------------
    
    public void PlayAdsVideo(Action onSuccessful)
    {
        onRewardedSuccessful = onSuccessful;
        Dictionary<string, string> mes = new Dictionary<string, string>();
        mes.Add("cmd", Const.CMD_SHOW_VIEDO.ToString());
        sendToNative(mes);
    }

    public void AddInsertScreenAds(Action onSuccessful)
    {
        onRewardedSuccessful = onSuccessful;
        Dictionary<string, string> mes = new Dictionary<string, string>();
        mes.Add("cmd", Const.CMD_SHOW_INTERSTITIAL.ToString());
        sendToNative(mes);
    }

    public void ShowBanner(Action onSuccessful)
    {
        onRewardedSuccessful = onSuccessful;
        Dictionary<string, string> mes = new Dictionary<string, string>();
        mes.Add("cmd", Const.CMD_SHOW_BANNER.ToString());
        sendToNative(mes);
    }

    /// <summary>
    /// The callback is stored, but ReceiveJavaMessage only invokes it on close-video or
    /// close-interstitial replies with flag "1".
    /// </summary>
    public void HideBanner(Action onSuccessful)
    {
        onRewardedSuccessful = onSuccessful;
        Dictionary<string, string> mes = new Dictionary<string, string>();
        mes.Add("cmd", Const.CMD_HIDE_BANNER.ToString());
        sendToNative(mes);
    }

    private void sendToNative(Dictionary<string, string> dic)
    {
        if (hasAd)
        {
            string data = JsonConvert.SerializeObject(dic);
            Debug.Log("==================================" + "sendToNative " + data);
            jo.Call("receiveUnityMessage", data);
        }
        else
        {
            string cmd = "";
            if (dic.TryGetValue("cmd", out cmd))
            {
                // Only show-video is simulated; when there is no ad layer, every other command is
                // dropped.
                if (cmd ==Const.CMD_SHOW_VIEDO.ToString())
                {
                    Dictionary<string, string> data = new Dictionary<string, string>();
                    data.Add("cmd", Const.CMD_CLOSE_VIEDO.ToString());
                    data.Add("flag", "1");
                    // Goes through the same parser as a native reply, which fires the pending
                    // reward callback.
                    ReceiveJavaMessage(JsonConvert.SerializeObject(data));
                }
            }
        }
    }

    private void ReceiveVideoReward()
    {
        onRewardedSuccessful?.Invoke();
        // Cleared after invoking so that a repeated close message cannot grant the same reward
        // twice.
        onRewardedSuccessful = null;
    }

    public void ReceiveJavaMessage(string mes)
    {
        //解析数据
        Dictionary<string, string> mesDic = JsonConvert.DeserializeObject<Dictionary<string, string>>(mes);
        if (mesDic == null)
        {
            Debug.Log("======================ReceiveJavaMessage erro " + mes);
            return;
        }
        string command = "";
        if (mesDic.TryGetValue("cmd", out command))
        {
            // int.Parse throws on a cmd that is not an integer, so native code must send numeric
            // command text.
            switch (int.Parse(command))
            {
                //banner组件已显示
                case 1:
                    break;
                //视频广告状态回调
                case Const.CMD_CLOSE_VIEDO:
                    string value = null;
                    mesDic.TryGetValue("flag", out value);
                    // Only flag "1" grants the reward. Any other flag, or a missing one, leaves
                    // the callback pending until the next request replaces it.
                    if (value == "1")
                    {
                        ReceiveVideoReward();
                    }
                    break;
                //视频广告状态回调
                case Const.CMD_CLOSE_INTERSTITIAL:
                    string value2 = null;
                    mesDic.TryGetValue("flag", out value2);
                    if (value2 == "1")
                    {
                        ReceiveVideoReward();
                    }
                    break;
            }
        }
        mesDic.Clear();
    }
}
