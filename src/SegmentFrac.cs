/*
 * Pairs a Segment with an integer frac value as a plain value type.
 */
using UnityEngine;

public struct SegmentFrac
{
    public Segment segment;
    public int frac;

    public SegmentFrac(Segment segment, int frac)
    {
        this.segment = segment;
        this.frac = frac;
    }
}
