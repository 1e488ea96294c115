/*
 * Shows one row of the sign-in panel: a day title, either a coin amount or a weapon icon, and a
 * marker when that day is signed.
 */
using UnityEngine;
using UnityEngine.UI;

public class SignItem : MonoBehaviour
{
    [SerializeField]
    private Text m_DayTxt;
    [SerializeField]
    private Text m_DiamondTxt;
    [SerializeField]
    private GameObject m_SelectGo;
    [SerializeField]
    private GameObject m_Diamond;
    [SerializeField]
    private Image m_WeaponIcon;
    [SerializeField]
    private Sprite m_WeaponIconSprite1;
    [SerializeField]
    private Sprite m_WeaponIconSprite2;

    private bool m_IsSign;

    public void InitSign(int id ,string day,SignConfigItem config, bool isSign)
    {
        // Both reward visuals are hidden first, so a row reused for another reward type shows only
        // one.
        m_Diamond.SetActive(false);
        m_WeaponIcon.gameObject.SetActive(false);

        m_DayTxt.text = day;
        if(config.type == SignType.Gold)
        {
            m_Diamond.SetActive (true);
            m_DiamondTxt.text = "x" + config.value;
        }else
        {
            m_WeaponIcon.gameObject.SetActive(true);
            // Row id 1 gets the first weapon sprite and every other weapon row gets the second.
            if (id == 1)
            {
                m_WeaponIcon.sprite = m_WeaponIconSprite1;
            }
            else
            {
                m_WeaponIcon.sprite = m_WeaponIconSprite2;
            }
        }
        UpdateSign(isSign);
    }

    public void UpdateSign(bool isSign)
    {
        // The stored flag is written only here, and the marker is visible exactly when it is true.
        m_IsSign = isSign;

        if (m_IsSign)
        {
            m_SelectGo.SetActive(true);
        }
        else
        {
            m_SelectGo.SetActive(false);
        }

    }
}
