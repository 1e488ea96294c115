/*
 * Spinning, pulsing loading indicator. _Update must be called by other code each frame, and Show
 * and Hide only toggle the Image.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingIcon : MonoBehaviour
{
    [SerializeField] private Image icon;
    private const float speed = -350f;
    private const float inOutSpeed = 3;
    Vector3 initialScale = Vector3.one;

    public void _Update()
    {
        transform.Rotate(Vector3.forward * Time.deltaTime * speed);
        // Works out to initialScale times 1 + sin(t*3)/6, so it swings between about 0.83 and
        // 1.17.
        transform.localScale = (initialScale * 2 + (initialScale / 3) * Mathf.Sin(Time.time * inOutSpeed)) * 0.5f;
    }

    public void Show()
    {
        icon.enabled = true;
    }

    public void Hide()
    {
        icon.enabled = false;
    }
}
