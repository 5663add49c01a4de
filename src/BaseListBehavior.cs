// The base of list pages and the item of the home page list.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class BaseListBehavior : MonoBehaviour
{
    public GameObject itemPrefab;

    // Children with a template, by name, grouped by their "categories" ("" for none).
    protected Dictionary<string, List<DataNode>> FilterSortAndPackChildren(DataNode pNode)
    {
        Dictionary<string, List<DataNode>> groups = new Dictionary<string, List<DataNode>>();
        // Only children with a template are listed, sorted by ordinal name, so "B" comes before
        // "a"; each group's list keeps that order.
        foreach (DataNode child in pNode.Children.Where(c => !string.IsNullOrEmpty(c.Behaviour.MainTemplate))
                     .OrderBy(c => c.Name, System.StringComparer.Ordinal))
        {
            JSONNode categories = child.ContentNode["categories"];
            // Max(1, Count) gives an uncategorised child one pass, where categories[0] of a
            // missing node reads "" and files it under ""; ["bus","tram"] puts a child in both
            // groups.
            for (int i = 0; i < System.Math.Max(1, categories.Count); i++)
            {
                string group = categories[i];
                if (!groups.ContainsKey(group)) groups[group] = new List<DataNode>();
                groups[group].Add(child);
            }
        }
        return groups;
    }

    protected IMenu<InfosEnum, InfosEnum> CreateItem(DataNode pNode, RectTransform pParent)
    {
        // The copy goes under pParent and is initialised with its node's style at once.
        IMenu<InfosEnum, InfosEnum> item = Instantiate(itemPrefab, pParent).GetComponent<IMenu<InfosEnum, InfosEnum>>();
        item.Init(pNode, pParent, pNode.Behaviour.Style);
        return item;
    }
}

// A list entry: shows its node's name, navigates to its url, slides in when opened.
public class AlbFirstPageListItem : MonoBehaviour, IMenu<InfosEnum, InfosEnum>
{
    public RectTransform RectTr { get; set; }
    public DataNode CurrentData { get; set; }
    public bool IsSelected { get; set; }
    public bool IsPopup => false;

    public void Init(DataNode pDesc, Transform pParent, Style pStyle)
    {
        RectTr = GetComponent<RectTransform>();
        CurrentData = pDesc;
        // Naming the object after the node id lets Scene.Find paths end in that id.
        name = pDesc.Id;
        GetComponentInChildren<Text>().text = pDesc.Name;
        // The listener reads CurrentData when clicked, not when it is added.
        GetComponent<Button>().onClick.AddListener(() => BaseApplication.GetInstance().MenuMgr.NavigateTo(CurrentData.Url));
        // Starts 600 to the right and 80 lower per earlier sibling: at index 2 it sits at (600,
        // -160).
        RectTr.anchoredPosition = new Vector2(600, -80 * RectTr.GetSiblingIndex());
    }

    public IEnumerator OnOpen()
    {
        // Slides to x 0 in 0.3 s, keeping y.
        yield return new UIAnim_GoToPosition(0.3f, RectTr, new Vector2(0, RectTr.anchoredPosition.y)).DoAnimation();
    }

    public IEnumerator OnClose()
    {
        // Closing has nothing to animate and ends at once.
        yield break;
    }

    public void Select(DataNode pNode)
    {
    }

    public void Deselect(DataNode pNode)
    {
    }
}
