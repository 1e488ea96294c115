/*
 * While enabled, the attached Button requests a rewarded video from the ad controller singleton;
 * on disable it drops the click listeners added from script.
 */
using UnityEngine;
using UnityEngine.UI;

public class RescueButton : MonoBehaviour
{
    void OnEnable()
    {
        GetComponent<Button>().onClick.AddListener(() => Singleton<AdController>.Instance.ShowRewardedVideo());
    }

    void OnDisable()
    {
        GetComponent<Button>().onClick.RemoveAllListeners();
    }
}
