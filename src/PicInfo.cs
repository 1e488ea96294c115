/// <summary>
/// Picture entry named by MenuController.PicCallback; nothing reads a member of it.
/// </summary>
public class PicInfo
{
}
