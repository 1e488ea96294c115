/*
 * Spins its transform about the z axis at 100 degrees per second, independent of frame rate.
 */
using UnityEngine;

public class LoadingSprite : MonoBehaviour
{
    private const float speed = 100f;

    public void Update()
    {
        transform.Rotate(Vector3.forward * Time.deltaTime * speed);
    }
}
