using System;
using Firebase;
using Firebase.Extensions;
using UnityEngine;

/// <summary>
/// Starts Firebase and tells the rest of the game: OnFirebaseInitialized once the dependency check
/// passes (RemoteConfig then sets up), OnFirebaseRemoteConfigServiceReady once RemoteConfig reports
/// its keys (AdController then reads its values through remoteConfig).
/// </summary>
public class FirebaseController : Singleton<FirebaseController>
{
    public static event Action OnFirebaseInitialized;

    public static event Action OnFirebaseRemoteConfigServiceReady;

    public static RemoteConfig remoteConfig;

    private void Start()
    {
        // A duplicate is being destroyed by Singleton's Awake and must not start Firebase again.
        if (Instance != this)
        {
            return;
        }
        remoteConfig = FindRemoteConfig();
        FirebaseApp.CheckAndFixDependenciesAsync().ContinueWithOnMainThread(task =>
        {
            DependencyStatus status = task.Result;
            if (status == DependencyStatus.Available)
            {
                OnFirebaseInitialized?.Invoke();
            }
            else
            {
                Debug.LogError("Could not resolve all Firebase dependencies: " + status);
            }
        });
    }

    /// <summary>
    /// Called by RemoteConfig each time its keys are in (defaults first, then after a fetch).
    /// </summary>
    public void OnFirebaseRemoteConfigServiceReadyStatus()
    {
        if (remoteConfig == null)
        {
            remoteConfig = FindRemoteConfig();
        }
        OnFirebaseRemoteConfigServiceReady?.Invoke();
    }

    private RemoteConfig FindRemoteConfig()
    {
        RemoteConfig config = GetComponent<RemoteConfig>();
        if (config == null)
        {
            config = FindObjectOfType<RemoteConfig>();
        }
        return config;
    }
}
