// Stand-in for Unity's Input and Screen (UnityEngine): one finger set by Host.SetFinger, a 1080x1920 portrait screen.
namespace UnityEngine
{
    public static class Input
    {
        static bool down, pressedSinceFrame, releasedSinceFrame, downEdge, upEdge;
        static Vector2 position;

        public static int touchCount => down ? 1 : 0;
        public static Vector3 mousePosition => new Vector3(position.x, position.y, 0f);
        public static bool GetMouseButton(int button) => button == 0 && down;
        public static bool GetMouseButtonDown(int button) => button == 0 && downEdge;
        public static bool GetMouseButtonUp(int button) => button == 0 && upEdge;

        internal static void SetFinger(bool isDown, Vector2 at)
        {
            position = at;
            if (isDown && !down) pressedSinceFrame = true;
            if (!isDown && down) releasedSinceFrame = true;
            down = isDown;
        }

        // Presses and releases since the last frame show as this frame's Down/Up.
        internal static void BeginFrame()
        {
            downEdge = pressedSinceFrame;
            upEdge = releasedSinceFrame;
            pressedSinceFrame = releasedSinceFrame = false;
        }

        internal static void Clear()
        {
            down = pressedSinceFrame = releasedSinceFrame = downEdge = upEdge = false;
            position = Vector2.zero;
        }
    }

    public static class Screen
    {
        public static int width => 1080;
        public static int height => 1920;
    }
}
