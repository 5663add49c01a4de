// The application singleton, which loads the data and opens the root, and its menu manager.
using System.IO;
using SimpleJSON;
using UnityEngine;

public class BaseApplication : MonoBehaviour
{
    /// <summary>
    /// Set by the latest Awake; GetInstance returns null until the first frame has run Awake.
    /// </summary>
    private static BaseApplication sInstance;

    public GameObject MainCanvas;
    public string DataFile;

    public Disp3D Disp3D { get; private set; }
    public AlbatreMenuManager MenuMgr { get; private set; }
    public DataNode Root { get; private set; }

    public static BaseApplication GetInstance()
    {
        return sInstance;
    }

    private void Awake()
    {
        sInstance = this;
        Disp3D = GetComponent<Disp3D>();
        MenuMgr = GetComponent<AlbatreMenuManager>();
    }

    private void Start()
    {
        // A given path is read from disk, where File.ReadAllText throws if the file is missing;
        // otherwise the Data resource is used.
        string text = DataFile == null ? Resources.Load<TextAsset>("Data").text : File.ReadAllText(DataFile);
        Root = new DataNode(JSON.Parse(text), null);
        MenuMgr.NavigateTo(Root.Url);
    }
}

public class AlbatreMenuManager : MonoBehaviour
{
    public string CurrentUrl { get; private set; }
    public string NextUrl { get; private set; }

    private IMenu<InfosEnum, InfosEnum> mPage;
    private IMenu<InfosEnum, InfosEnum> mPopup;
    private IMenu<InfosEnum, InfosEnum> mSelectedIn;
    private DataNode mSelected;

    public void NavigateTo(string pUrl)
    {
        BaseApplication app = BaseApplication.GetInstance();
        DataNode node = app.Root.Find(pUrl);
        if (node == null)
        {
            Debug.LogWarning("AlbatreMenuManager : Unknown url " + pUrl);
            return;
        }

        // A node without a template is not a menu of its own: it is selected inside an open menu
        // instead.
        if (string.IsNullOrEmpty(node.Behaviour.MainTemplate))
        {
            SelectNode(node);
            return;
        }

        Transform canvas = app.MainCanvas.transform;
        // The template names a prefab resource; its copy goes under the canvas, and the first
        // component implementing IMenu becomes the menu.
        IMenu<InfosEnum, InfosEnum> menu = Instantiate(Resources.Load<GameObject>(node.Behaviour.MainTemplate), canvas)
            .GetComponent<IMenu<InfosEnum, InfosEnum>>();

        // A popup replaces the open popup; a page replaces the page and the popup.
        NextUrl = pUrl;
        // Opening any menu closes the open popup; NextUrl already holds the destination, because
        // StartCoroutine runs OnClose up to its first yield at once.
        Close(mPopup);
        mPopup = null;
        if (menu.IsPopup)
            mPopup = menu;
        else
        {
            Close(mPage);
            mPage = menu;
        }

        // CurrentUrl is set before Init and OnOpen, so both see the new url.
        CurrentUrl = pUrl;
        menu.Init(node, canvas, node.Behaviour.Style);
        StartCoroutine(menu.OnOpen());
    }

    private void Close(IMenu<InfosEnum, InfosEnum> pMenu)
    {
        if (pMenu != null) StartCoroutine(pMenu.OnClose());
    }

    private void SelectNode(DataNode pNode)
    {
        // The popup wins when its subtree holds the url; otherwise the page is searched.
        IMenu<InfosEnum, InfosEnum> menu = mPopup != null && mPopup.CurrentData.Find(pNode.Url) != null ? mPopup : mPage;
        if (menu == null || menu.CurrentData.Find(pNode.Url) == null)
        {
            Debug.LogWarning("AlbatreMenuManager : No open menu holds " + pNode.Url);
            return;
        }

        // The previous node is deselected in the menu recorded when it was selected, which may
        // differ from the one used now.
        if (mSelected != null) mSelectedIn.Deselect(mSelected);
        CurrentUrl = pNode.Url;
        menu.Select(pNode);
        BaseApplication.GetInstance().Disp3D.ShowData(pNode, false, false);
        mSelected = pNode;
        mSelectedIn = menu;
    }

    // -1 for the root or an unknown url, 0 for a secondary first-level node, else 1.
    public static int GetSideIndex(string pUrl)
    {
        DataNode root = BaseApplication.GetInstance().Root;
        if (pUrl == null || pUrl == root.Url || root.Find(pUrl) == null) return -1;
        string firstLevel = pUrl.Substring(root.Url.Length + 1).Split('/')[0];
        return IsSecondaryElement(root.Find(root.Url + "/" + firstLevel)) ? 0 : 1;
    }

    public static bool IsSecondaryElement(DataNode pNode)
    {
        // Compares the string value, so JSON true and "true" both count; a missing key gives ""
        // and counts as not secondary.
        return pNode.ContentNode["secondary"].Value == "true";
    }
}
