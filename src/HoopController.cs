/*
 * An empty component with no fields or behavior.
 */
using DG.Tweening;
using UnityEngine;
using Random = UnityEngine.Random;

public class HoopController : MonoBehaviour
{
}
