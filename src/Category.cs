/// <summary>
/// A Library category; nothing reads a member of it.
/// </summary>
public class Category
{
}
