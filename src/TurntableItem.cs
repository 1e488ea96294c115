/*
 * Displays one turntable slot as either a coin amount or a weapon icon and remembers its id.
 */
using UnityEngine;
using UnityEngine.UI;

public class TurntableItem : MonoBehaviour
{
    [SerializeField]
    private Text m_DiamondTxt;
    [SerializeField]
    private GameObject m_Diamond;
    [SerializeField]
    private Image m_WeaponIcon;

    private int m_Id;

    public void Init(int id, TurntableConfig.TurntableType type, int value , Sprite weaponIcon = null)
    {
        m_Id = id;
        // Both visuals are hidden before one is shown; Gold shows "X" plus the value, and Weapon
        // shows the given sprite and ignores the value.
        m_Diamond.SetActive(false);
        m_WeaponIcon.gameObject.SetActive(false);
        if (type == TurntableConfig.TurntableType.Gold)
        {
            m_Diamond.SetActive(true);
            m_DiamondTxt.text = "X" + value;
        }
        else
        {
            m_WeaponIcon.gameObject.SetActive(true);
            m_WeaponIcon.sprite = weaponIcon;
        }
    }
}
