/*
 * Drives a sign-in reward panel whose day count wraps back to 0 at 7. On Start it shows itself
 * when no sign time is stored or at least eight hours have passed since the stored one, then fills
 * the SignItem rows and hooks up its button, close button and toggle. Signing saves the
 * incremented day count and grants coins or a weapon through GameController, AppController and
 * ShopController, doubled when a video ad shown by SdkManager is fully watched. Timestamps are
 * Unix seconds kept on AppController.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UISignSkin : MonoBehaviour
{

    [SerializeField]
    private AppController appController;
    [SerializeField]
    private GameController gameController;
    [SerializeField]
    private ShopController shopController;
    [SerializeField]
    private List<SignItem> m_SignItemList;
    [SerializeField]
    private Button m_SignBtn;
    [SerializeField]
    private Toggle m_SignToggle;
    [SerializeField]
    private Transform m_SignTxt;
    [SerializeField]
    private Button m_CloseBtn;
    [SerializeField]
    private Transform m_Endpos;
    [SerializeField]
    private List<string> m_SignItemTitleList;
    [SerializeField]
    private List<SignConfigItem> m_SignItemCountList;
    [SerializeField]
    private ShopController m_ShopController;

    /// <summary>
    /// Holds the last state of the double-reward toggle; Update copies it into m_IsDouble while
    /// GameDatas.SignType is 1.
    /// </summary>
    private bool m_IsShowVideo = true;

    private bool m_IsDouble;
    private int m_SignDay;
    private long m_CurrentTS;
    private System.DateTime m_CurrentTime;

    // Start is called before the first frame update
    void Start()
    {
        InitTime();
        long preTime = appController.signTime;
        System.DateTime curTime = m_CurrentTime.AddSeconds(m_CurrentTS);
        System.DateTime preDateTime = m_CurrentTime.AddSeconds(preTime);

        // Both times are added to the same local epoch base, so this is (m_CurrentTS - preTime) /
        // 3600; 36000 seconds apart gives 10 hours and shows the panel.
        var hoursPassed = (curTime - preDateTime).TotalHours;
        if (preTime == 0)
        {
            gameObject.SetActive(true);
        }
        else
        {
            if (hoursPassed >= 8)
            {
                gameObject.SetActive(true);
            }
            else
            {
                gameObject.SetActive(false);
            }
        }

        // ShowUI has to run after hoursPassed is taken, because it overwrites
        // appController.signTime with the current time.
        ShowUI();

        InitSkin();
        m_SignBtn.onClick.AddListener(OnClickSign);
        m_CloseBtn.onClick.AddListener(OnClickClose);
        m_SignToggle.onValueChanged.AddListener(OnValueChangeDouble);
    }

    private void ShowUI()
    {
        InitTime();
        m_SignDay = appController.signCount;
        SetSignBtnActive();

        //大于7天重置
        if (m_SignDay >= 7)
        {
            // A count of 7 or more starts a new cycle at day 0 and saves it; SetSignBtnActive
            // above has already run with the old count.
            m_SignDay = 0;
            appController.signCount = m_SignDay;
            appController.SaveSignCount();
        }

        // SignType 1 shows the video-double toggle and switches it on.
        if (GameDatas.SignType == 1)
        {
            m_SignToggle.gameObject.SetActive(true);
            m_SignTxt.gameObject.SetActive(true);
            m_SignToggle.isOn = true;
            m_IsDouble = true;
        }
        else
        {
            m_SignToggle.gameObject.SetActive(false);
            m_SignTxt.gameObject.SetActive(false);
            m_IsDouble = false;
        }
    }

    public void Show()
    {
        ShowUI();
        InitSkin();
        gameObject.SetActive(true);
    }

    public void OnClickShowUI()
    {
        Show();
    }

    private void Update()
    {
        // Runs every frame, so m_IsDouble follows the toggle only while SignType is 1, and
        // doubling is off otherwise; this also overrides the value ShowUI set.
        if (GameDatas.SignType == 1)
        {
            m_SignToggle.gameObject.SetActive(true);
            m_SignTxt.gameObject.SetActive(true);
            if (m_IsShowVideo)
            {
                m_IsDouble = true;
            }
            else
            {
                m_IsDouble = false;
            }
        }
        else
        {
            m_SignToggle.gameObject.SetActive(false);
            m_SignTxt.gameObject.SetActive(false);
            m_IsDouble = false;
        }
    }

    private void InitTime()
    {
        // m_CurrentTS is whole seconds since the Unix epoch in UTC, and m_CurrentTime is that
        // epoch in local time, the base that stored timestamps are added to.
        System.TimeSpan ts = System.DateTime.UtcNow - new System.DateTime(1970, 1, 1, 0, 0, 0);
        m_CurrentTS = System.Convert.ToInt64(ts.TotalSeconds);
        m_CurrentTime = System.TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
    }

    private void InitSkin()
    {
        // Rows with an index below m_SignDay show as signed, e.g. m_SignDay 3 marks rows 0, 1 and
        // 2. The title and reward lists are read by the same index, so each needs at least as many
        // entries as m_SignItemList.
        for (int i = 0; i < m_SignItemList.Count; i++)
        {
            SignConfigItem config = m_SignItemCountList[i];
            m_SignItemList[i].InitSign(i, m_SignItemTitleList[i], config, i < m_SignDay);
        }
    }

    private void OnClickSign()
    {
        // The button takes no more clicks until SetSignBtnActive enables it again.
        m_SignBtn.interactable = false;
        // The new count is saved before any reward is paid; day 2 becomes 3, which marks row 2 and
        // reads reward entry 2.
        m_SignDay = m_SignDay + 1;
        appController.signCount = m_SignDay;
        appController.SaveSignCount();
        if (m_SignDay <= m_SignItemList.Count)
        {
            m_SignItemList[m_SignDay - 1].UpdateSign(true);
        }
        SignConfigItem config = m_SignItemCountList[m_SignDay - 1];
        print("m_IsDouble::"+m_IsDouble);
        if (m_IsDouble)
        {

            // With doubling on, the reward waits for the ad result: a fully watched ad gives
            // multiplier 2, and otherwise the normal amount is paid.
            SdkManager.Instance.PlayVideoAd((completed) =>
            {
                if (completed)
                {
                    LaunchLottery(config, 2);
                }
                else
                {
                    LaunchLottery(config);
                }
            });
        }
        else
        {
            LaunchLottery(config);
        }
    }

    private void LaunchLottery(SignConfigItem config, int multiplier = 1)
    {
        // Gold pays config.value times the multiplier, e.g. 50 doubled gives 100 coins, and then
        // saves the coin count.
        if (config.type == SignType.Gold)
        {
            gameController.OnStar(config.value * multiplier);
            appController.SaveCoinCount();
        }
        else
        {
            print("DisposeWeapon");
            // A weapon not owned yet is unlocked and pays only the doubled extra, so multiplier 1
            // gives 0 and multiplier 2 gives 90 for value 14 or 140 otherwise.
            if (appController.ballCompletions[config.value] == false)
            {
                // Started on ShopController rather than on this component, since this panel is
                // deactivated on the next line and Unity stops coroutines when their GameObject is
                // deactivated.
                shopController.StartCoroutine(shopController.WaitThenUnlock(config.value));
                gameObject.SetActive(false);
                if (config.value == 14)
                {
                    gameController.OnStar(90 * (multiplier - 1));
                    appController.SaveCoinCount();
                }
                else
                {
                    gameController.OnStar(140 * (multiplier - 1));
                    appController.SaveCoinCount();
                }
            }
            else
            {
                // An owned weapon turns into coins: 90 for value 14 and 140 for others, multiplied
                // by the multiplier.
                if (config.value == 14)
                {
                    gameController.OnStar(90 * multiplier);
                    appController.SaveCoinCount();
                }
                else
                {
                    gameController.OnStar(140 * multiplier);
                    appController.SaveCoinCount();
                }
            }
        }
        Vector3 singPos = m_SignItemList[m_SignDay - 1].transform.position;
    }

    private void OnClickClose()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// 看视屏翻倍开关
    /// </summary>
    /// <param name="isDouble"></param>
    void OnValueChangeDouble(bool isDouble)
    {
        // Only stores the toggle state; Update turns it into m_IsDouble.
        m_IsShowVideo = isDouble;
    }

    private void SetSignBtnActive()
    {
        // The previous time is read before the current time overwrites it, so each call restarts
        // the eight-hour window.
        long preTime = appController.signTime;
        long curTime = (long)(System.DateTime.UtcNow - new System.DateTime(1970, 1, 1, 0, 0, 0)).TotalSeconds;
        appController.signTime = m_CurrentTS;
        appController.SaveSignTime();
        // Day 0 or no earlier sign time allows signing; otherwise at least eight hours since the
        // previous stored time are needed, e.g. 7.5 hours keeps the button disabled.
        if (m_SignDay == 0)
        {
            m_SignBtn.interactable = true;
            return;
        }
        if (preTime == 0)
        {
            m_SignBtn.interactable = true;
            return;
        }

        System.DateTime curDateTime = m_CurrentTime.AddSeconds(m_CurrentTS);
        System.DateTime preDateTime = m_CurrentTime.AddSeconds(preTime);

        var hoursPassed = (curDateTime - preDateTime).TotalHours;

        if (hoursPassed >= 8)
        {
            m_SignBtn.interactable = true;
        }
        else
        {
            m_SignBtn.interactable = false;
        }
    }
}
