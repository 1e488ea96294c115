/*
 * Serializable set of sign kinds, where Weapon is 0 and Gold is 1.
 */
using System;

[Serializable]
public enum SignType
{
    Weapon,
    Gold
}
