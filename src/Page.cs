/// <summary>
/// The menu page being shown: the home screen, the after-round screen, or none while playing or
/// while the shop is open.
/// </summary>
public enum Page
{
    Home,
    After,
    Null
}
