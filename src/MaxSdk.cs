/// <summary>
/// Inherits everything from MaxSdkAndroid under the MaxSdk name and adds no members.
/// </summary>
public class MaxSdk : MaxSdkAndroid
{
}
