/// <summary>
/// Derives from MaxSdkBase and runs InitCallbacks once, in its static constructor, before the type
/// is first used.
/// </summary>
public class MaxSdkiOS : MaxSdkBase
{
    static MaxSdkiOS()
    {
        MaxSdkiOS.InitCallbacks();
    }
}
