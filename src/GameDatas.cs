/*
 * Holds process-wide static settings with defaults; SdkManager.InitUM overwrites the channel, ad
 * flag, channel id and version at runtime.
 */
using UnityEngine;

public static class GameDatas
{
    public static string gameId = "1007";
    public static string ChannelId = "1102";
    public static string version = "1.0.0";
    public static string ChannelStr = "default";
    public static string UseAd = "1";
    public static int IsOpenTurntable = 0;
    public static int TurntableType = 0;
    public static int SignType = 0;
}
