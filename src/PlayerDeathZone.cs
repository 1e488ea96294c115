/*
 * Keeps a player reference but does nothing when a collider enters its trigger.
 */
using UnityEngine;

public class PlayerDeathZone : MonoBehaviour
{
  [SerializeField] private PlayerController player;

  public void OnTriggerEnter(Collider other)
  {
  }
}
