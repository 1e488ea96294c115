// Stand-in for Unity's immediate-mode GUI (UnityEngine): a label is not drawn, its text goes to Host.LastGuiLabel.
namespace UnityEngine
{
    public class GUIStyleState
    {
        public Color textColor { get; set; }
    }

    public class GUIStyle
    {
        public int fontSize { get; set; }
        public GUIStyleState normal { get; set; } = new GUIStyleState();
    }

    public static class GUI
    {
        public static void Label(Rect position, string text) => Host.LastGuiLabel = text;
        public static void Label(Rect position, string text, GUIStyle style) => Host.LastGuiLabel = text;
    }
}
