/*
 * Bridges the game to an analytics library and to a native Android ad class. InitUM parses an
 * '@'-separated settings string into GameDatas and starts analytics. InitAD loads the Java class
 * that every ad method then calls statically, so it must run before any ad call. Rewarded video
 * results come back through OnRewardADSuccess or OnRewardADFailed, which run the callbacks queued
 * by PlayVideoAd.
 */
using UnityEngine;
using Umeng;
using System;

public class SdkManager : MonoBehaviour
{
    [HideInInspector]
    private static SdkManager _instance;
    AndroidJavaClass _AJC;
    public static SdkManager Instance
    {
        get
        {
            // Created on first access when none exists, on a new GameObject that is kept across
            // scene loads.
            if (_instance == null)
            {
                GameObject go = new GameObject();
                go.name = "SdkManager";
                _instance = go.AddComponent<SdkManager>();
                DontDestroyOnLoad(go);
            }
            return _instance;
        }
    }

    // 防止自行实例化，导致单例失效  
    private SdkManager()
    {

    }

    void Awake()
    {
        // An instance placed in a scene takes over the static reference and also survives scene
        // loads.
        _instance = this.gameObject.GetComponent<SdkManager>();
        DontDestroyOnLoad(this.gameObject);     // 销毁时对象保留
    }

    /// <summary>
    /// 广告播放回调，true表示广告完整看完，false表示广告没看完
    /// </summary>
    event Action<bool> AdPlayResult;

    /// <summary>
    /// 设置初始化参数
    /// </summary>
    public void InitUM(string arg)
    {
        // Needs at least five fields in this order: app key, channel string, ad flag, channel id,
        // version. With fewer parts the indexing throws.
        string[] strArr = arg.Split('@');
        string appkey = strArr[0];
        string channelstr = strArr[1];
        string UseAd = strArr[2];
        string channelId = strArr[3];
        string Version = strArr[4];
        GameDatas.ChannelStr = channelstr;
        GameDatas.ChannelId = channelId;
        GameDatas.version = Version;
        GameDatas.UseAd = UseAd;
        Analytics.StartWithAppKeyAndChannelId(appkey, channelstr);
    }

    /// <summary>
    /// 初始化广告CLASS
    /// </summary>
    /// <param name="Path"></param>
    public void InitAD(string Path)
    {
        _AJC = new AndroidJavaClass(Path);
    }

    /// <summary>
    /// 播放底部广告
    /// </summary>
    public void PlayBannerAd()
    {
        _AJC.CallStatic("PlayBannerAd");
    }


    /// <summary>
    /// 关闭底部广告
    /// </summary>
    public void RemoveBannerAd()
    {
        _AJC.CallStatic("RemoveBannerAd");
    }

    /// <summary>
    /// 播放插屏广告
    /// </summary>
    public void PlayInteractionAd()
    {
        _AJC.CallStatic("PlayInteractionAd");
    }

    /// <summary>
    /// 播放视频广告
    /// </summary>
    /// <param name="playResult">广告播放回调，true表示广告完整看完，false表示广告没看完</param>
    public void PlayVideoAd(Action<bool> playResult)
    {
        // Callbacks accumulate until a result arrives, so two calls made before one result both
        // fire with that result.
        AdPlayResult += playResult;
        _AJC.CallStatic("PlayVideoAd");
    }

    /// <summary>
    /// 视屏广告观看成功回调
    /// </summary>
    public void OnRewardADSuccess()
    {
       if(AdPlayResult != null)
        {
            AdPlayResult(true);
            // Clearing after the call makes each queued callback run once; a result that arrives
            // with nothing queued is ignored.
            AdPlayResult = null;
        }
    }

    /// <summary>
    /// 视屏广告观看失败回调
    /// </summary>
    public void OnRewardADFailed()
    {
        if (AdPlayResult != null)
        {
            AdPlayResult(false);
            AdPlayResult = null;
        }
    }
}
