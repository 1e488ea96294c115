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
    /// without such a child do nothing. The listener is added once, in Start, so a button that is
    /// hidden and shown again still opens the link once a click.
    /// </summary>
    private void Start()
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
