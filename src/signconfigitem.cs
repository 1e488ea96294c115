/*
 * Pairs a SignType with an integer, and is marked serializable for storage.
 */
using System;

[Serializable]
public struct SignConfigItem
{
    public SignType type;
    public int value;
}
