/*
 * Pairs a position and a rotation in one value type that is copied on assignment.
 */
using UnityEngine;

public struct PosRot
{
  public Vector3 pos;
  public Quaternion rot;

  public PosRot(Vector3 pos, Quaternion rot)
  {
    this.pos = pos;
    this.rot = rot;
  }
}
