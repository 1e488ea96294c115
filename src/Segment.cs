/// <summary>
/// The segment held by SegmentFrac; nothing reads a member of it.
/// </summary>
public class Segment
{
}
