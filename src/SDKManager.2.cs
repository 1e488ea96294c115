/*
 * Listens for the consent result from GDPRConsentManager while the component is enabled. It stores
 * the result on AppController, then either starts Facebook one second later or ends the
 * GameAnalytics session.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using GameAnalyticsSDK;
using Facebook.Unity;
public class SDKManager : MonoBehaviour
{
    private void OnEnable()
    {
        GDPRConsentManager.OnGDPRVerified += OnGDPRVerifiedEvent;
    }

    private void OnDisable()
    {
        GDPRConsentManager.OnGDPRVerified -= OnGDPRVerifiedEvent;
    }

    private void OnGDPRVerifiedEvent(bool status)
    {
        Singleton<AppController>.Instance.gdprOptIn = status;
        if (status == true)
        {
            // Invoke looks the method up by name, so renaming InitFB means it is no longer called;
            // the one-second delay runs on this component.
            Invoke("InitFB",1f);
        }
        else
        {
            GameAnalytics.EndSession();
        }
    }

    private  void InitFB()
    {
        FB.Init(InitCallback, OnHideUnity);
    }

    private void InitCallback()
    {
        // ActivateApp is called only when Init has succeeded.
        if (FB.IsInitialized)
        {
            FB.ActivateApp();
        }
    }
    private void OnHideUnity(bool isGameShown)
    {
        
    }
}
