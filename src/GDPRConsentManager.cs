using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Drives the consent windows and reports the outcome through OnGDPRVerified; only one window is
/// tracked as open at a time through currentActiveWindow.
/// </summary>
public class GDPRConsentManager : Singleton<GDPRConsentManager>
{
    public static event Action<bool> OnGDPRVerified;

    public GameObject consentWindow;

    public GameObject consentManageDataWindow;

    public GameObject consentSettingWindow;

    public GameObject consentAlertWindow;

    public GameObject fixConsentAlertWindow;

    public Button consentSettingBackButton;

    public Button consentSettingCloseButton;

    private bool hasConsentTaken;

    private bool isGDPRApplicable;

    private bool isPersonalizedContentallowed;

    private GameObject currentActiveWindow; // Hold the currently active window
 
    // Start is called before the first frame update
    void Start()
    {
        // The check waits for the MAX SDK initialized event because the consent dialog state is
        // only known from the SDK configuration.
        MaxSdkCallbacks.OnSdkInitializedEvent += (MaxSdkBase.SdkConfiguration sdkConfiguration) =>
        {
            // A stored isGDPRVerified key or an Unknown dialog state skips every window and
            // reports true straight away.
            if (PlayerPrefs.HasKey("isGDPRVerified") || sdkConfiguration.ConsentDialogState == MaxSdkBase.ConsentDialogState.Unknown)
            {
                OnGDPRVerified?.Invoke(true);
            }
            else
            {
                VerifyGDPRConsent(sdkConfiguration);
            }
        };
    }

    private void OnSdkInitializedEvent(string adUnitId)
    {
        Invoke("VerifyGDPRConsent",1);
    }

    private void VerifyGDPRConsent(MaxSdkBase.SdkConfiguration sdkConfiguration)
    {
        Debug.LogError(sdkConfiguration.ConsentDialogState);
        if (sdkConfiguration.ConsentDialogState == MaxSdkBase.ConsentDialogState.Applies)
        {
            isGDPRApplicable = true;
        }
        else
        {
            isGDPRApplicable = false;
        }

        // Stored as 1 or 0 so other code can read applicability without the SDK configuration.
        PlayerPrefs.SetInt("isGDPRApplicable", isGDPRApplicable ? 1 : 0);

        //Check if GDPR consent needs to be asked
        if (!PlayerPrefs.HasKey("isGDPRVerified"))
        {
            CheckForGDPR();
        }
    }

    /// <summary>
    /// Checks for consent
    /// </summary>
    public void CheckForGDPR()
    {
        //If GDPR is not applicable
        if (!isGDPRApplicable)
        {
            // Outside GDPR, consent and personalised content are both recorded as given with no
            // window shown.
            hasConsentTaken = true;
            isPersonalizedContentallowed = true;

            PlayerPrefs.SetInt("isPersonalizedContentallowed", 1);
            PlayerPrefs.SetInt("hasConsentTaken", 1);
            OnGDPRStatusChange(true);
            return;
        }

        //Check if user has already taken consent
        hasConsentTaken = PlayerPrefs.GetInt("hasConsentTaken", 0) != 0;

        //If the user has not taken the consent yet, open the consent window
        if (!hasConsentTaken)
        {
            OpenConsentWindow();
        }
        else
        {
            //If the user has taken the konsent but toggles are off
            bool isAnalyticsOn = PlayerPrefs.GetInt("toggleanalytics", 0) == 0;
            // The toggle keys read 0 as on, so a missing key counts as on and any nonzero value
            // counts as off.
            bool isAdsOn = PlayerPrefs.GetInt("toggleads", 0) == 0;

            // Consent was given earlier but a toggle is off now, so the fix alert opens and the
            // verified flag is cleared. With both toggles on, the consent stands and is reported.
            if (!isAnalyticsOn || !isAdsOn)
            {
                //Open FixConsentAlertWindow
                fixConsentAlertWindow.SetActive(true);
                currentActiveWindow = fixConsentAlertWindow;
                OnGDPRStatusChange(false);
            }
            else
            {
                OnGDPRStatusChange(true);
            }
        }
    }

    public void OpenConsentWindow()
    {
        //If there is a window active, deactivate it
        if (currentActiveWindow != null)
        {
            currentActiveWindow.SetActive(false);
        }

        //Activate coonsentWindow
        consentWindow.SetActive(true);
        currentActiveWindow = consentWindow;
    }

    /// <summary>
    /// Called when Give consent button is pressed
    /// </summary>
    public void OnGiveConsentButtonPressed()
    {
        //Deactivate currently active window
        if (currentActiveWindow != null)
        {
            currentActiveWindow.SetActive(false);
        }

        PlayerPrefs.SetInt("hasConsentTaken", 1);

        OnGDPRStatusChange(true);
    }

    /// <summary>
    /// Called when Manage Data Settings button is pressed
    /// </summary>
    public void OnManageDataSettingsButtonPressed()
    {
        //Deactivate currently active window
        if (currentActiveWindow != null)
        {
            currentActiveWindow.SetActive(false);
        }

        //Open consent management data window
        consentManageDataWindow.SetActive(true);
        currentActiveWindow = consentManageDataWindow;
    }

    /// <summary>
    /// Called when open consent settings button is pressed
    /// </summary>
    public void OpenConsentSettingsButtonPressed(bool openFromInfo)
    {
        //Deactivate currently active window
        if (currentActiveWindow != null)
        {
            currentActiveWindow.SetActive(false);
        }

        //Open consent setting window
        consentSettingWindow.SetActive(true);
        currentActiveWindow = consentSettingWindow;

        // The close button shows only when opened from the info screen; otherwise the back button
        // leads to the manage-data window.
        consentSettingCloseButton.gameObject.SetActive(openFromInfo);
        consentSettingBackButton.gameObject.SetActive(!openFromInfo);
    }

    /// <summary>
    /// Called when accept is pressed from setting menu
    /// </summary>
    public void OnConsentSettingAcceptButtonPressed()
    {
        // Same inverted reading as in CheckForGDPR: 0 or a missing key means the toggle is on.
        bool isAnalyticsOn = PlayerPrefs.GetInt("toggleanalytics", 0) == 0;
        bool isAdsOn = PlayerPrefs.GetInt("toggleads", 0) == 0;

        //Deactivate currently active window
        if (currentActiveWindow != null)
        {
            currentActiveWindow.SetActive(false);
        }

        //if any toggle is off then show confirm alert
        if (!isAnalyticsOn || !isAdsOn)
        {
            // Any toggle off shows the confirm alert and reports false; consent is still recorded
            // as taken below.
            consentAlertWindow.SetActive(true);
            currentActiveWindow = consentAlertWindow;
            OnGDPRStatusChange(false);
        }
        else
        {
            OnGDPRStatusChange(true);
        }

        PlayerPrefs.SetInt("hasConsentTaken", 1);
    }

    public void FixConsentStatusButtonPressed(bool openFromInfo = false)
    {
        //Deactivate currently active window
        if (currentActiveWindow != null)
        {
            currentActiveWindow.SetActive(false);
        }

        //Open consent setting window
        consentSettingWindow.SetActive(true);
        currentActiveWindow = consentSettingWindow;
    }

    public void OnConsentFixSettingsDeclined()
    {
        //Deactivate currently active window
        if (currentActiveWindow != null)
        {
            currentActiveWindow.SetActive(false);
        }

        //Open fix consent alert window
        fixConsentAlertWindow.SetActive(true);
        currentActiveWindow = fixConsentAlertWindow;
    }

    /// <summary>
    /// Called when back button is pressed from setting menu
    /// </summary>
    public void OnConsentSettingsBackButtonPressed()
    {
        //Deactivate currently active window
        if (currentActiveWindow != null)
        {
            currentActiveWindow.SetActive(false);
        }

        //Open consent management data window
        consentManageDataWindow.SetActive(true);
        currentActiveWindow = consentManageDataWindow;
    }

    /// <summary>
    /// Called when close button is pressed from setting menu
    /// </summary>
    public void OnConsentSettingCloseButtonPressed()
    {
       // Restores the default state with the back button shown, ready for the next opening.
       consentSettingCloseButton.gameObject.SetActive(false);
        consentSettingBackButton.gameObject.SetActive(true);

        //Deactivate currently active window
        if (currentActiveWindow != null)
        {
            currentActiveWindow.SetActive(false);
        }
    }

    /// <summary>
    /// True stores both flags; false deletes them, so the next SDK start runs the check again
    /// instead of skipping it.
    /// </summary>
    public void OnGDPRStatusChange(bool status)
    {
        if (status)
        {
            PlayerPrefs.SetInt("isPersonalizedContentallowed", 1);
            PlayerPrefs.SetInt("isGDPRVerified", 1);
        }
        else
        {
            PlayerPrefs.DeleteKey("isPersonalizedContentallowed");
            PlayerPrefs.DeleteKey("isGDPRVerified");
        }

        OnGDPRVerified?.Invoke(status);
    }

    public void ResetConsent()
    {
        // Clearing both keys makes CheckForGDPR treat the user as never asked and reopen the
        // consent window when GDPR applies.
        PlayerPrefs.DeleteKey("isGDPRVerified");
        PlayerPrefs.DeleteKey("hasConsentTaken");
        Singleton<AdController>.Instance.RemoveBannerAd();
        isGDPRApplicable = PlayerPrefs.GetInt("isGDPRApplicable", 0) == 1;
        CheckForGDPR();
    }
}
