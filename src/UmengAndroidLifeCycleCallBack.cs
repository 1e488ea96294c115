/*
 * Persistent component that forwards Unity pause, resume and quit events to Umeng analytics and
 * survives scene loads so that it keeps receiving them.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using GameAnalyticsSDK;
public class UmengAndroidLifeCycleCallBack : MonoBehaviour
{

    void Awake()
    {
        GameObject.DontDestroyOnLoad(transform.gameObject);
    }

    void OnApplicationPause(bool isPause)
    {
        if (isPause)
        {
            Umeng.Analytics.onPause();
        }
        else
        {
            Umeng.Analytics.onResume();
        }
    }

    void OnApplicationQuit()
    {
        Umeng.Analytics.onKillProcess();
    }
}
