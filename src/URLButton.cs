using UnityEngine;
using UnityEngine.UI;
using System;
using GameAnalyticsSDK;

[RequireComponent(typeof(Button))]
public class URLButton : MonoBehaviour
{
    private Button thisButton;

    private void Awake()
    {
        thisButton = GetComponent<Button>();
    }

    /// <summary>
    /// The link is read from the first child's Text at click time, trimmed of spaces; buttons
    /// without such a child do nothing.
    /// </summary>
    private void OnEnable()
    {
        thisButton.onClick.AddListener(() =>
        {
            if (thisButton.transform.childCount > 0 && thisButton.transform.GetChild(0).GetComponent<Text>() != null)
            {
                Application.OpenURL(thisButton.transform.GetChild(0).GetComponent<Text>().text.Trim());
            }

        });
    }

}
