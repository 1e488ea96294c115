using UnityEngine;

/// <summary>
/// Device calls. Android has no impact styles, so every haptic request is one Handheld.Vibrate;
/// the styles only matter to the caller.
/// </summary>
public static class Native
{
    public enum TapticFeedbackStyle
    {
        Light,
        Medium,
        Heavy
    }

    private const string BelvotecInstagramUrl = "https://www.instagram.com/belvotec/";

    public static void HapticFeedback(HapticType type)
    {
        Handheld.Vibrate();
    }

    public static void HapticFeedback(TapticFeedbackStyle style)
    {
        Handheld.Vibrate();
    }

    /// <summary>
    /// A style by number, as the menu buttons pass it: 0 light, 1 medium, 2 heavy.
    /// </summary>
    public static void HapticFeedback(int style)
    {
        HapticFeedback((TapticFeedbackStyle)style);
    }

    public static void OpenBelvotecInstagram()
    {
        Application.OpenURL(BelvotecInstagramUrl);
    }
}
