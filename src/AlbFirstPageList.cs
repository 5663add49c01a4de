/*
 * Declares the style and data keys of the AlbFirstPageList home page, and the page itself. The
 * page attaches to the main canvas, one screen width off to the side chosen by GetSideIndex for
 * the current URL. It then creates an item for each child returned by FilterSortAndPackChildren
 * and runs their OnOpen animations in a parallel group, pausing while more than five are running.
 * OnOpen slides the page to the origin; OnClose slides it out on the side given by the next URL
 * and destroys it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AlbFirstPageListStyle : InfosEnum
{
    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Style;
    }

    public override string GetRefClassName()
    {
        return "AlbFirstPageList";
    }

    public override MenuType GetMenuType()
    {
        return MenuType.Main;
    }

    public AlbFirstPageListStyle(string name, InfosType type, string desc)
        : base(name, type, desc, Template.Albatre)
    {
    }

    /// <summary>
    /// The only key declared, a string placeholder described as "not defined".
    /// </summary>
    public static AlbFirstPageListStyle toDefine = new AlbFirstPageListStyle("AlbFirstPageList_todefine", InfosType.String, "not defined");
}

/// <summary>
/// Data keys for the page; none are declared.
/// </summary>
public class AlbFirstPageListData : InfosEnum
{
    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Data;
    }

    public override string GetRefClassName()
    {
        return "AlbFirstPageList";
    }

    public override MenuType GetMenuType()
    {
        return MenuType.Main;
    }

    public AlbFirstPageListData(string name, InfosType type, string desc)
        : base(name, type, desc, Template.Albatre)
    {
    }
}



public class AlbFirstPageList : BaseListBehavior, IMenu<AlbFirstPageListStyle, AlbFirstPageListData>
{

    public RectTransform RectTr { get; set; }
    public DataNode CurrentData { get; set; }

    protected List<IMenu<InfosEnum, InfosEnum>> mCurrentItems = new List<IMenu<InfosEnum, InfosEnum>>();
    protected Dictionary<DataNode, IMenu<InfosEnum, InfosEnum>> mCurrentItemsByData = new Dictionary<DataNode, IMenu<InfosEnum, InfosEnum>>();

    public bool IsSelected { get; set; }
    public bool IsPopup => false;

    #region Initialisation

    public void Init(DataNode pDesc, Transform pParent, Style pStyle)
    {
        RectTr = GetComponent<RectTransform>();
        CurrentData = pDesc;

        // Parented directly to the main canvas; the passed parent is ignored.
        RectTr.SetParent(BaseApplication.GetInstance().MainCanvas.transform);

       // Side index 0 starts at +1920 and index 1 at -1920, ready for OnOpen to slide in. Any
       // other index places the page on screen at once.
       switch (AlbatreMenuManager.GetSideIndex(BaseApplication.GetInstance().MenuMgr.CurrentUrl))
        {
            case 0:
                RectTr.offsetMin = new Vector2(1920, 0);
                RectTr.offsetMax = new Vector2(1920, 0);
                break;
            case 1:
                RectTr.offsetMin = new Vector2(-1920, 0);
                RectTr.offsetMax = new Vector2(-1920, 0);
                break;
            default:
                RectTr.offsetMin = new Vector2(0, 0);
                RectTr.offsetMax = new Vector2(0, 0);
                break;
        }
        // Resets the scale after reparenting.
        RectTr.localScale = Vector3.one;

        StartCoroutine(CreateAllItems());
    }

    #endregion

    protected virtual IEnumerator CreateAllItems()
    {
        mCurrentItems.Clear();

        Dictionary<string, List<DataNode>> order = FilterSortAndPackChildren(CurrentData);

        foreach (KeyValuePair<string, List<DataNode>> element in order)
        {
            foreach (DataNode node in element.Value)
            {
                // A node already mapped, even from another group, is logged and skipped, so each
                // node gets one item.
                if (mCurrentItemsByData.ContainsKey(node))
                {
                    Debug.LogWarning("AlbFirstPageList : The same data is defined twice : " + node.Url);
                    continue;
                }

                // Creates the item under this page and starts its OnOpen in the parallel group
                // keyed by the page name.
                mCurrentItemsByData.Add(node, CreateItem(node, RectTr));
                CoroutineObject.StartCoroutineInParallel(CurrentData.Name,
                    mCurrentItemsByData[node].OnOpen());

                // Waits a frame at a time while more than five coroutines in that group are
                // running, before starting the next item.
                while (CoroutineObject.GetParallelCoroutine(CurrentData.Name) > 5)
                {
                    yield return null;
                }
            }
        }
    }

    #region Anim
    public IEnumerator OnOpen()
    {
        // Slides over 0.3 s from the offset set in Init to the origin.
        UIAnim_GoToPosition animParent = new UIAnim_GoToPosition(0.3f, RectTr, Vector3.zero);
        yield return animParent.DoAnimation();
    }

    public IEnumerator OnClose()
    {
        var url = BaseApplication.GetInstance().MenuMgr.NextUrl;
        Vector3 goTo = Vector3.zero;
        // The exit side comes from the next URL: 0 goes to +1920, 1 to -1920, and any other index
        // leaves the page at zero before it is destroyed.
        switch (AlbatreMenuManager.GetSideIndex(url))
        {
            case 0:
                goTo = new Vector3(1920, 0, 0);
                break;
            case 1:
                goTo = new Vector3(-1920, 0, 0);
                break;
        }

        UIAnim_GoToPosition animParent = new UIAnim_GoToPosition(0.3f, RectTr, goTo);
        yield return animParent.DoAnimation();
        try
        {
            Destroy(gameObject);
        }
        catch
        {
            // ignored
        }
    }
    #endregion Anim

    #region Selection - Deselection

    /// <summary>
    /// Selection and deselection have no effect on this page.
    /// </summary>
    public void Select(DataNode pNode)
    {
    }

    public void Deselect(DataNode pNode)
    {
    }

    #endregion Selection - Deselection
}
