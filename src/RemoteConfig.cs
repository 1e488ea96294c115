/*
 * Wraps Firebase Remote Config. Once the Firebase controller raises its initialized event, it sets
 * an empty defaults table, starts a fetch and records every known key in allKeys. The typed
 * getters then return the caller's default for any key not recorded there. The ready flag and the
 * controller notice fire right after the fetch starts and again when it completes.
 */
using System.Collections;
using System.Collections.Generic;
using Firebase.RemoteConfig;
using Firebase.Extensions;
using System.Threading.Tasks;
using UnityEngine;
using System;

public class RemoteConfig : MonoBehaviour
{
  /// <summary>
  /// Appended to on every FetchAllKeys, so a key can appear more than once; Contains needs only one
  /// match.
  /// </summary>
  List<string> allKeys = new List<string>();

  [HideInInspector] public bool isSeviceReady;

  /// <summary>
  /// Cached values younger than two hours are reused instead of being fetched again.
  /// </summary>
  TimeSpan DataFetchTimeSpan = new TimeSpan(2, 0, 0);

  private void OnEnable()
  {
    FirebaseController.OnFirebaseInitialized += OnFirebaseInitializedEvent;
  }

  private void OnDisable()
  {
    FirebaseController.OnFirebaseInitialized -= OnFirebaseInitializedEvent;
  }

  private void OnFirebaseInitializedEvent()
  {
    InitializeRemoteConfig();
  }

  void InitializeRemoteConfig()
  {
    Dictionary<string, object> defaults = new Dictionary<string, object>();

    //Set Default Values
    FirebaseRemoteConfig.SetDefaults(defaults);
    FirebaseRemoteConfig.FetchAsync(DataFetchTimeSpan).ContinueWithOnMainThread(FetchComplete);
    isSeviceReady = true;

    FetchAllKeys();
    isSeviceReady = true;
    Singleton<FirebaseController>.Instance.OnFirebaseRemoteConfigServiceReadyStatus();
  }

  /// <summary>
  /// Runs on the main thread through ContinueWithOnMainThread; fetchTask is not inspected, so
  /// activation and key reading happen whatever the fetch outcome.
  /// </summary>
  void FetchComplete(Task fetchTask)
  {
    FirebaseRemoteConfig.ActivateFetched();
    FetchAllKeys();
    isSeviceReady = true;
    Singleton<FirebaseController>.Instance.OnFirebaseRemoteConfigServiceReadyStatus();
  }

  void FetchAllKeys()
  {
    IEnumerable<string> keys = FirebaseRemoteConfig.Keys;

    foreach (string item in keys)
    {
      allKeys.Add(item);
    }
  }

  /// <summary>
  /// Reads from Firebase only for a recorded key; the other getters follow the same rule.
  /// </summary>
  public string GetString(string key, string defaultValue)
  {
    if (allKeys.Contains(key))
    {
      return FirebaseRemoteConfig.GetValue(key).StringValue;
    }
    else
    {
      return defaultValue;
    }
  }

  public long GetLong(string key, long defaultValue)
  {
    if (allKeys.Contains(key))
    {
      return FirebaseRemoteConfig.GetValue(key).LongValue;
    }
    else
    {
      return defaultValue;
    }
  }

  public bool GetBoolean(string key, bool defaultValue)
  {
    if (allKeys.Contains(key))
    {
      return FirebaseRemoteConfig.GetValue(key).BooleanValue;
    }
    else
    {
      return defaultValue;
    }
  }

  public double GetDouble(string key, double defaultValue)
  {
    if (allKeys.Contains(key))
    {
      return FirebaseRemoteConfig.GetValue(key).DoubleValue;
    }
    else
    {
      return defaultValue;
    }
  }
}
