/*
 * Runs a prize wheel. Start builds one slot per diamond-list entry. The start button then picks a
 * prize id from a probability table, spins the container onto that slot and pays out when the spin
 * finishes, after a completed rewarded video where one is required. Gold prizes add coins. A
 * weapon prize unlocks its ball through the shop, or pays coins instead if the ball is already
 * owned. The spin counter m_Count picks one of five probability tables and drives SetUISkin.
 * GetTurntableOrderById stores the prize in currentConfigItme, which the tween callback reads
 * later.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UITurntablesSkin : MonoBehaviour
{
    [SerializeField] private AppController appController;
    [SerializeField] private GameController gameController;
    [SerializeField] private ShopController shopController;
    [SerializeField] private Transform m_Container;
    [SerializeField] private Button m_StartBtn;
    [SerializeField] private Button m_CloseBtn;

    [SerializeField] private Transform m_PointTo; //中间指针
    [SerializeField] private Transform m_PointToTxt; //中间指针 
    [SerializeField] private Transform m_PointToVideo; //中间指针 

    [SerializeField] private Transform m_ItemPrefab; //Item Prefab
    [SerializeField] private TurntableConfig m_Config;
    [SerializeField] private Transform m_Endpos;

    /// <summary>
    /// Per-spin probability tables indexed by m_Count - 1, so at least five entries are needed.
    /// </summary>
    List<TurntableConfig.Probability> m_ProbabilityList;
    private List<TurntableConfig.ConfigItem> m_ConfigItem;
    private bool m_IsShowVideo = true;
    /// <summary>
    /// Whether the next spin needs a rewarded video. SetUISkin rewrites it every frame.
    /// </summary>
    private bool m_IsPlayVideo = true;
    /// <summary>
    /// Spins in the current cycle of five. It is 0 only before the first spin, so that spin is
    /// free.
    /// </summary>
    private int m_Count;
    /// <summary>
    /// Prize of the latest spin. GetTurntableOrderById sets it and the spin's OnComplete reads it.
    /// </summary>
    TurntableConfig.ConfigTypeItem currentConfigItme;
    [SerializeField] private Sprite m_WeaponIcon1;
    [SerializeField] private Sprite m_WeaponIcon2;

    private void Start()
    {
        m_ProbabilityList = m_Config.m_ProbabilityList;
        InitUI();
        m_StartBtn.onClick.AddListener(OnClickLottery);
        m_CloseBtn.onClick.AddListener(OnClickClose);
    }

    public void Show()
    {
        m_Container.localEulerAngles = Vector3.zero;
        gameObject.SetActive(true);
    }

    public void OnClickShowUI()
    {
        Show();
    }

    private void InitUI()
    {
        InitTurntable();
        Show();
        SetUISkin();
    }

    void Update()
    {
        // Runs every frame so the pointer art and the video requirement follow
        // GameDatas.TurntableType and m_Count.
        SetUISkin();
    }

    private void InitTurntable()
    {
        m_ConfigItem = m_Config.m_DiamondList;
        for (int i = 0; i < m_ConfigItem.Count; i++)
        {
            // Slots are 45 degrees apart: Order 1 sits at 0 degrees and Order 3 at -90.
            float angle = -45 * (m_ConfigItem[i].Order - 1);
            var item = Instantiate(m_ItemPrefab, m_Container);
            item.rotation = Quaternion.Euler(0, 0, angle);
            item.gameObject.SetActive(true);

            TurntableConfig.ConfigTypeItem configType = m_ConfigItem[i].configType;
            // Entries 6 and 7 get the weapon sprites and all others get no icon. Slot labels use i
            // + 1, not Order.
            if (i == 6)
            {
                item.GetComponent<TurntableItem>().Init(i + 1, configType.type, configType.value, m_WeaponIcon1);
            }
            else if (i == 7)
            {
                item.GetComponent<TurntableItem>().Init(i + 1, configType.type, configType.value, m_WeaponIcon2);
            }
            else
            {
                item.GetComponent<TurntableItem>().Init(i + 1, configType.type, configType.value, null);
            }

        }
    }

    private void OnClickLottery()
    {
        print("m_IsPlayVideo::" + m_IsPlayVideo);
        if (m_IsPlayVideo)
        {
            // The spin starts only if the ad reports completion. Otherwise nothing happens and the
            // buttons stay enabled.
            SdkManager.Instance.PlayVideoAd((completed) =>
            {
                if (completed)
                {
                    LaunchLottery();
                }
            });
        }
        else
        {
            LaunchLottery();
        }
    }

    private void LaunchLottery()
    {
        // Resetting to zero makes the relative rotation below land on an absolute angle.
        m_Container.localEulerAngles = Vector3.zero;
        m_StartBtn.interactable = false;
        m_CloseBtn.interactable = false;
        int turntableId = GetTurnTableIdByProbability();
        // For Order 3 and a jitter of 4: -(360 + 2 * -45 + 4) = -274, and ten extra turns give
        // 3326. The integer Random.Range gives jitter from -10 to 9.
        float endValue = -(360 + (GetTurntableOrderById(turntableId) - 1) * -45 + UnityEngine.Random.Range(-10, 10));
        Vector3 rotateBy = new Vector3(0, 0, endValue + 360 * 10);
        // Both buttons stay disabled for the 2-second spin and are re-enabled in OnComplete.
        m_Container.DOBlendableLocalRotateBy(rotateBy, 2f, RotateMode.FastBeyond360).SetEase(Ease.InOutSine).OnComplete(() =>
        {
            m_StartBtn.interactable = true;
            m_CloseBtn.interactable = true;
            Debug.LogError("currentConfigItme.type:" + currentConfigItme.type);
            Debug.LogError("currentConfigItme.value:" + currentConfigItme.value);
            if (currentConfigItme.type == TurntableConfig.TurntableType.Gold)
            {
                DisposeGold();
            }
            else
            {
                DisposeWeapon();
            }
            // Refreshes at once so the video requirement reflects the spin counter that was just
            // advanced.
            SetUISkin();
        });
    }

    private void DisposeGold()
    {
        gameController.OnStar(currentConfigItme.value);
        appController.SaveCoinCount();
    }

    private void DisposeWeapon()
    {
        print("DisposeWeapon");
        // The prize value indexes ballCompletions. The coroutine runs on shopController because
        // deactivating this GameObject on the next line would stop coroutines running on it.
        if (!appController.ballCompletions[currentConfigItme.value])
        {
            shopController.StartCoroutine(shopController.WaitThenUnlock(currentConfigItme.value));
            gameObject.SetActive(false);
        }
        else
        {
            // Already-owned balls pay through OnStar instead: 9 for value 18, 14 for any other.
            if (currentConfigItme.value == 18)
            {
                gameController.OnStar(9);
                appController.SaveCoinCount();
            }
            else
            {
                gameController.OnStar(14);
                appController.SaveCoinCount();
            }
        }
    }

    //根据第i次抽奖概率来算，不使用权重
    private int GetTurnTableIdByProbability()
    {
        // The integer overload excludes the upper bound, so draw ranges from 1 to 99.
        int draw = UnityEngine.Random.Range(1, 100);

        // The counter cycles from 1 to 5, so the sixth spin reuses table one.
        m_Count++;
        if (m_Count > 5)
        {
            m_Count = 1;
        }
        List<TurntableConfig.ProbabilityItem> ProbabilityItemList = m_ProbabilityList[m_Count - 1].ProbabilityList;

        int cumulativeWeight = 0;
        for (int i = 0; i < ProbabilityItemList.Count; i++)
        {
            TurntableConfig.ProbabilityItem probabilityItem = ProbabilityItemList[i];
            if (probabilityItem.Probability != 0)
            {
                // With probabilities 30, 50, 20 and a draw of 45, the draw is above 30 and at most
                // 80, so the second id wins. Zero-probability items are skipped.
                if (draw > cumulativeWeight && draw <= cumulativeWeight + probabilityItem.Probability)
                {
                    return probabilityItem.Id;
                }
                else
                {
                    cumulativeWeight = cumulativeWeight + probabilityItem.Probability;
                }
            }
        }
        // Reached when the draw exceeds the table's total.
        return 0;
    }

    private int GetTurntableOrderById(int id)
    {
        for (int i = 0; i < m_ConfigItem.Count; i++)
        {
            var item = m_ConfigItem[i];
            if (item.Id == id)
            {
                int order = item.Order;
                currentConfigItme = item.configType;
                return order;
            }
        }
        // An unmatched id, such as 0, lands on Order 1 and leaves currentConfigItme at its
        // previous value.
        return 1;
    }

    private void SetUISkin()
    {
        m_PointToTxt.gameObject.SetActive(false);
        m_PointToVideo.gameObject.SetActive(false);
        // After any spin, the next one needs a video and the pointer shows text or video art
        // depending on GameDatas.TurntableType. Before the first spin, the spin is free and the
        // text pointer shows.
        if (m_Count >= 1)
        {
            m_IsPlayVideo = true;
            if (GameDatas.TurntableType == 1)
            {
                m_PointToTxt.gameObject.SetActive(true);
            }
            else
            {
                m_PointToVideo.gameObject.SetActive(true);
            }
        }
        else
        {
            m_IsPlayVideo = false;
            m_PointToTxt.gameObject.SetActive(true);
        }
    }

    private void OnClickClose()
    {
        // Only hides the panel. The spin counter and the slots are kept.
        gameObject.SetActive(false);
    }
}
