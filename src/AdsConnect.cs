/*
 * Holds only a public static AdsConnect field, AC, with no behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

public class AdsConnect : MonoBehaviour
{
#pragma warning disable
    public static AdsConnect AC;

}
