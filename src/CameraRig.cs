using System.Collections;
using UnityEngine;

/// <summary>
/// Moves the camera's transform around its rest position: a short shake on death, a pan up while
/// the frost hides the end of a round, and a pan back down when the next round shows.
/// </summary>
public class CameraRig : MonoBehaviour
{
    [SerializeField]
    private float shakeDuration = 0.3f;

    [SerializeField]
    private float shakeMagnitude = 0.15f;

    [SerializeField]
    private float panDistance = 3f;

    [SerializeField]
    private float panDuration = 0.4f;

    private Vector3 restPosition;

    private Vector3 shakeOffset;

    private float panOffset;

    private IEnumerator shakeRoutine;

    private IEnumerator panRoutine;

    private void Awake()
    {
        restPosition = transform.localPosition;
    }

    public void Shake()
    {
        if (shakeRoutine != null)
        {
            StopCoroutine(shakeRoutine);
        }
        shakeRoutine = _Shake();
        StartCoroutine(shakeRoutine);
    }

    public void PanUp()
    {
        Pan(panDistance);
    }

    public void PanDown()
    {
        Pan(0f);
    }

    private void Pan(float target)
    {
        if (panRoutine != null)
        {
            StopCoroutine(panRoutine);
        }
        panRoutine = _Pan(target);
        StartCoroutine(panRoutine);
    }

    private IEnumerator _Shake()
    {
        float time = 0f;
        while (time < shakeDuration)
        {
            time += Time.deltaTime;
            // A fixed wobble that dies away, not Random: the level's platforms are drawn from
            // Random and a shake must not change them.
            float fade = 1f - Mathf.Clamp01(time / shakeDuration);
            shakeOffset = new Vector3(Mathf.Sin(time * 90f), Mathf.Cos(time * 70f), 0f) * (shakeMagnitude * fade);
            Apply();
            yield return null;
        }
        shakeOffset = Vector3.zero;
        Apply();
    }

    private IEnumerator _Pan(float target)
    {
        float start = panOffset;
        float time = 0f;
        while (time < panDuration)
        {
            time += Time.deltaTime;
            float t = Tools.Juice(Mathf.Clamp01(time / panDuration), Tools.Flavor.SMOOTH);
            panOffset = Mathf.Lerp(start, target, t);
            Apply();
            yield return null;
        }
        panOffset = target;
        Apply();
    }

    private void Apply()
    {
        transform.localPosition = restPosition + Vector3.up * panOffset + shakeOffset;
    }
}
