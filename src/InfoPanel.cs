/*
 * Shows or hides the manage-data button once the MAX SDK reports it is initialized. Start routes
 * the consent dialog state into OnGDPRVerified, which decides the button's visibility.
 */
using UnityEngine;

public class InfoPanel : MonoBehaviour
{
    #region MaxManageConsent

    public GameObject btnManageData;

    void Start ()
    {
        // Attach callback to handle initialization to the MAX SDK.
        MaxSdkCallbacks.OnSdkInitializedEvent += sdkConfiguration =>
        {
            if (sdkConfiguration.ConsentDialogState == MaxSdkBase.ConsentDialogState.Applies)
            {
                OnGDPRVerified(true);
            }
            else
            {
                OnGDPRVerified(false);
            }
        };
    }

    void OnSdkInitializedEvent(string adUnitId)
    {
        Invoke("TryVerifyGDPRWithDelay", 3f);
    }
    //私有方法
    private void OnGDPRVerified(bool isGDPRApplicable)
    {
        // Debug builds override the SDK answer, so the button always shows there.
        if (Debug.isDebugBuild)
        {
            isGDPRApplicable = true;
        }
        if (isGDPRApplicable)
        {
            btnManageData.SetActive(true);
        }
        else
        {
            btnManageData.SetActive(false);
        }
    }

    #endregion
}
