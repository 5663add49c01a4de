// Stand-in for UnityEngine.UI and UnityEngine.Events (not Unity's code): the UI members the scripts call.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> mListeners = new();
        public void AddListener(UnityAction call) => mListeners.Add(call);

        public void Invoke()
        {
            foreach (UnityAction call in mListeners.ToArray()) call();
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text = "";
    }

    public class Image : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Button : MonoBehaviour
    {
        public UnityEvent onClick = new();
    }

    public class VerticalLayoutGroup : MonoBehaviour
    {
        // Stacks the active children top-down (skipping those being destroyed) and takes their height.
        public void SetLayoutVertical()
        {
            // There is no padding, spacing or child sizing, and the group sets its own height,
            // which Unity's layout group leaves to other components.
            float y = 0;
            foreach (Transform child in transform.mChildren)
                if (child.gameObject.activeSelf && !child.gameObject.mDestroying)
                {
                    child.mPos = new Vector2(child.mPos.x, -y);
                    y += child.mSize.y;
                }
            transform.mSize.y = y;
        }
    }

    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) =>
            layoutRoot.GetComponent<VerticalLayoutGroup>()?.SetLayoutVertical();
    }
}
