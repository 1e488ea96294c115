/*
 * Caches one BaseTenjin per key and builds each on first request, on a hidden GameObject that
 * survives scene loads. The key is the API key alone, or the API key and shared secret joined with
 * a dot, so a call that passes a secret gets a separate instance from one that does not.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class Tenjin
{
	public delegate void DeferredDeeplinkDelegate(Dictionary<string, string> deferredLinkData);

	private static Dictionary<string, BaseTenjin> _instances = new Dictionary<string, BaseTenjin>();

	public static BaseTenjin getInstance(string apiKey)
	{
		if (!_instances.ContainsKey(apiKey))
		{
			_instances.Add(apiKey, createTenjin(apiKey, null));
		}
		return _instances[apiKey];
	}

	public static BaseTenjin getInstance(string apiKey, string sharedSecret)
	{
		string key = apiKey + "." + sharedSecret;
		if (!_instances.ContainsKey(key))
		{
			_instances.Add(key, createTenjin(apiKey, sharedSecret));
		}
		return _instances[key];
	}

	private static BaseTenjin createTenjin(string apiKey, string sharedSecret)
	{
		GameObject gameObject = new GameObject("Tenjin");
		gameObject.hideFlags = HideFlags.HideAndDontSave;
		UnityEngine.Object.DontDestroyOnLoad(gameObject);
		// The Android implementation is added regardless of the platform the code runs on.
		BaseTenjin baseTenjin = gameObject.AddComponent<AndroidTenjin>();
		// A null secret selects the single-argument Init.
		if (sharedSecret != null)
		{
			baseTenjin.Init(apiKey, sharedSecret);
		}
		else
		{
			baseTenjin.Init(apiKey);
		}
		return baseTenjin;
	}
}
