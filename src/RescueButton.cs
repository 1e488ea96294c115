using UnityEngine;
using UnityEngine.UI;

public class RescueButton : MonoBehaviour
{
    void OnEnable()
    {
    }

    void OnDisable()
    {
    }
}
