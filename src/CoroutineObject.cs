// Coroutines in counted parallel groups, and the UI helpers the menus use.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CoroutineObject : MonoBehaviour
{
    private static CoroutineObject sInstance;
    private readonly Dictionary<string, int> mRunning = new Dictionary<string, int>();

    /// <summary>
    /// A destroyed or never-made helper is replaced by a new object, whose counts start empty.
    /// </summary>
    private static CoroutineObject Instance =>
        sInstance ? sInstance : sInstance = new GameObject("CoroutineObject").AddComponent<CoroutineObject>();

    public static void StartCoroutineInParallel(string pGroup, IEnumerator pRoutine)
    {
        // The count rises before the routine starts, because StartCoroutine runs it to its first
        // yield at once and that code may read the count.
        Instance.mRunning[pGroup] = GetParallelCoroutine(pGroup) + 1;
        Instance.StartCoroutine(Instance.RunInGroup(pGroup, pRoutine));
    }

    public static int GetParallelCoroutine(string pGroup)
    {
        return Instance.mRunning.TryGetValue(pGroup, out int count) ? count : 0;
    }

    private IEnumerator RunInGroup(string pGroup, IEnumerator pRoutine)
    {
        yield return pRoutine;
        // Runs after the wrapped routine and any nested ones finish, so a group reads 0 once all
        // its routines are done.
        mRunning[pGroup]--;
    }
}

public enum InterpolationType { Lerp }

public class UIAnim_GoToPosition
{
    private readonly float mDuration;
    private readonly RectTransform mTarget;
    private readonly Vector2 mPosition;

    public UIAnim_GoToPosition(float pDuration, RectTransform pTarget, Vector2 pPosition, InterpolationType pType = InterpolationType.Lerp)
    {
        mDuration = pDuration;
        mTarget = pTarget;
        mPosition = pPosition;
    }

    public IEnumerator DoAnimation()
    {
        // The start is read when the animation first runs, not when it is built.
        Vector2 start = mTarget.anchoredPosition;
        for (float time = 0; time < mDuration; time += Time.deltaTime)
        {
            // With 0.05 s frames and a 0.3 s duration, the fractions go 0, 1/6, 2/6 and so on.
            mTarget.anchoredPosition = Vector2.Lerp(start, mPosition, time / mDuration);
            yield return null;
        }
        // The loop stops below fraction 1, so the target is set exactly here.
        mTarget.anchoredPosition = mPosition;
    }
}

public class ContentFitterRefresh : MonoBehaviour
{
    // Rebuilds every layout group of this object, innermost first.
    public void RefreshContentFitters()
    {
        Refresh(transform);
    }

    private static void Refresh(Transform pTransform)
    {
        // Children are rebuilt first, so an outer group stacks the heights the inner groups have
        // just set.
        for (int i = 0; i < pTransform.childCount; i++)
            Refresh(pTransform.GetChild(i));
        pTransform.GetComponent<VerticalLayoutGroup>()?.SetLayoutVertical();
    }
}

public class AlbStopPointPopup : MonoBehaviour
{
    private static readonly List<AlbStopPointPopup> sOpen = new List<AlbStopPointPopup>();

    private void Awake()
    {
        sOpen.Add(this);
    }

    public static void CloseAll()
    {
        // Destroyed popups are skipped; after Clear, a popup is listed again only through a new
        // Awake.
        foreach (AlbStopPointPopup popup in sOpen)
            if (popup) Destroy(popup.gameObject);
        sOpen.Clear();
    }
}
