// Stand-in for Unity UI's scroll view and layout groups (UnityEngine.UI): positions are kept, nothing is laid out.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        // 1 = top, 0 = bottom.
        public float verticalNormalizedPosition { get; set; } = 1f;
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour { }

    public class GridLayoutGroup : LayoutGroup { }
}
