/*
 * Shows one transport line as a popup panel. Init attaches it to the FullMenu child of the main
 * canvas, fills its texts and colour, and shows the line's stops on the 3D display. It then starts
 * InitStops, which rebuilds the stop list for the selected direction over several frames. A child
 * node whose main template is AlbFicheTransport is treated as the return direction;
 * OnSwitchDirection swaps which direction's nodes are displayed and rebuilds the list. Timetables
 * are built lazily: InitStops only reserves an empty slot per stop that has times, and Select
 * builds the timetable on first selection, collapses the others and scrolls to the stop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AlbFicheTransport : MonoBehaviour, IMenu<AlbFicheTransportStyle, AlbFicheTransportData>
{
    public Text Name;
    public Text Description;
    public Text StopsTitle;

    /// <summary>
    /// True while the stops of CurrentData are listed, false while those of _returnNode are;
    /// OnClose resets it to true.
    /// </summary>
    private bool _outwardSelected = true;
    private Style _currentStyle;
    /// <summary>
    /// Maps each listed stop node to its row. It is refilled by every InitStops run and used by
    /// Select to place timetables and scroll.
    /// </summary>
    private readonly Dictionary<DataNode, GameObject> _mobItems = new();
    /// <summary>
    /// Only stops that have times get a key, so Select ignores any other stop. The value stays null
    /// until Select first builds that stop's timetable.
    /// </summary>
    private readonly Dictionary<DataNode, RectTransform> _timeTableByStop = new();
    /// <summary>
    /// Set by InitStops when it meets a nested AlbFicheTransport child. It stays null until then,
    /// and the switch button is only shown once it is set.
    /// </summary>
    private DataNode _returnNode;

    // Direction bloc
    public Text DirectionText;
    public Text StopText;

    public RectTransform StopListParent;
    public GameObject stopMobPrefab;
    public Button switchDirection;
    public Image background;

    public RectTransform scrollRT;
    public GameObject directionBloc;
    public Text direction;

    public RectTransform RectTr { get; set; }
    public DataNode CurrentData { get; set; }
    public bool IsSelected { get; set; }
    public bool IsPopup => true;

    public void Init(DataNode desc, Transform parent, Style style)
    {
        RectTr = GetComponent<RectTransform>();
        CurrentData = desc;
        // The parent argument is overwritten, so the panel always attaches to the FullMenu child
        // of the main canvas.
        parent = BaseApplication.GetInstance().MainCanvas.transform.Find("FullMenu");
        RectTr.SetParent(parent);

        _currentStyle = style;

        Name.text = CurrentData.Name;
        Description.text = CurrentData.ContentNode[AlbFicheTransportData.description.Value].Value;
        // An empty or whitespace-only description hides its text object.
        Description.gameObject.SetActive(!string.IsNullOrWhiteSpace(Description.text));
        background.color = _currentStyle.GetColor(AlbFicheTransportStyle.color);

        DirectionText.text = LanguageManager.GetValue("AlbDirection");
        StopText.text = LanguageManager.GetValue("AlbStop");

        SetDirectionBloc(CurrentData);
        // Starts off-screen: secondary elements at x 1920, others at x -560. OnOpen then slides
        // them to 1440 or 0.
        if (AlbatreMenuManager.IsSecondaryElement(CurrentData))
            RectTr.anchoredPosition = new Vector2(1920f, 0f);
        else
            RectTr.anchoredPosition = new Vector2(-560f, 0f);

        // Stays hidden until InitStops finds a return node.
        switchDirection.gameObject.SetActive(false);
        switchDirection.onClick.AddListener(OnSwitchDirection);

        // Shows every child on the 3D display, then hides the stops without times, but only if at
        // least one stop has times.
        BaseApplication.GetInstance().Disp3D.ShowData(CurrentData.Children);
        HideStopsWithoutTimes(CurrentData);

        StartCoroutine(InitStops());
    }

    public IEnumerator InitStops()
    {
        // On supprime les arrêts existants
        foreach (DataNode key in _mobItems.Keys)
        {
            // A row that is already destroyed is skipped with a warning instead of being destroyed
            // again.
            GameObject valueGameObject = _mobItems[key];
            if (valueGameObject)
                Destroy(valueGameObject);
            else
                Debug.LogWarning("L’item de mobilité " + key.Id + " est nul.");
        }

        foreach (DataNode key in _timeTableByStop.Keys)
        {
            RectTransform timeTable = _timeTableByStop[key];
            if (timeTable)
                Destroy(timeTable.gameObject);
        }

        // The dictionaries are cleared only after both loops, because clearing a dictionary while
        // enumerating it throws.
        _timeTableByStop.Clear();
        _mobItems.Clear();

        // On peuple les arrêts  
        DataNode direction = CurrentData;

        if (!_outwardSelected) direction = _returnNode;

        BaseApplication app = BaseApplication.GetInstance();
        // If any stop in this direction has times, stops without times are left out of the list.
        // If none has times, every stop is listed.
        bool hideStopsWithoutTimes = ShouldHideStopsWithoutTimes(direction);

        GameObject stopMob = null;
        int shownStops = 0;
        for (int i = 0; i < direction.Children.Count; i++)
        {
            DataNode child = direction.Children[i];

            // A nested transport node is the return direction. It is recorded and hidden on the 3D
            // display instead of being listed as a stop.
            if (child.Behaviour.MainTemplate == "AlbFicheTransport") // Si on trouve un node de transport, c'est qu'il est au retour
            {
                switchDirection.gameObject.SetActive(true);
                _returnNode = child;
                app.Disp3D.HideData(_returnNode, false);
            }
            else if (hideStopsWithoutTimes && !HasTimes(child))
            {
                continue;
            }
            else // sinon on crée un nouvel arrêt sur l'UI
            {
                stopMob = Instantiate(stopMobPrefab, StopListParent);
                stopMob.GetComponentInChildren<Text>().text = child.Name;
                // The listener captures this stop's Url, so each row navigates to its own stop.
                string url = child.Url;
                stopMob.GetComponentInChildren<Button>().onClick.AddListener(() => { app.MenuMgr.NavigateTo(url); });
                // Set color
                stopMob.transform.Find("Image").GetComponent<Image>().color = background.color;
                stopMob.transform.Find("Bottom").GetComponent<Image>().color = background.color;

                Transform top = stopMob.transform.Find("Top");
                top.GetComponent<Image>().color = background.color;
                // shownStops counts only created rows, so the first shown row hides its Top
                // connector even when earlier stops were skipped. With three rows, row 0 hides Top
                // and rows 1 and 2 show it.
                top.gameObject.SetActive(shownStops != 0);

                // A null slot is reserved here; Select builds the timetable later.
                if (HasTimes(child))
                    _timeTableByStop.Add(child, null);

                _mobItems.Add(child, stopMob);
                shownStops++;

                // Creates one row per frame.
                yield return null;
            }
        }

        // The last created row loses its Bottom connector, so the drawn line ends at the last
        // stop.
        if (stopMob != null) stopMob.transform.Find("Bottom").gameObject.SetActive(false);

        // The stops title is shown only when at least one row was created.
        StopsTitle.gameObject.SetActive(_mobItems.Count > 0);
    }

    private static bool HasTimes(DataNode stop)
    {
        // Missing or empty "times" counts as no times.
        var times = stop.ContentNode["times"];
        return times != null && times.Count > 0;
    }

    private static bool IsStop(DataNode child)
    {
        // Everything except a nested transport node counts as a stop.
        return child.Behaviour.MainTemplate != "AlbFicheTransport";
    }

    private static bool ShouldHideStopsWithoutTimes(DataNode direction)
    {
        foreach (DataNode child in direction.Children)
            if (IsStop(child) && HasTimes(child))
                return true;

        return false;
    }

    private static void HideStopsWithoutTimes(DataNode direction)
    {
        // Returns without hiding anything when the direction is null or no stop has times, so a
        // line without timetables keeps all its stops visible.
        if (direction == null || !ShouldHideStopsWithoutTimes(direction)) return;

        List<DataNode> stopsToHide = new List<DataNode>();
        foreach (DataNode child in direction.Children)
            if (IsStop(child) && !HasTimes(child))
                stopsToHide.Add(child);

        BaseApplication.GetInstance().Disp3D.HideData(stopsToHide);
    }

    private RectTransform CreateTimeTable(DataNode node)
    {
        var times = node.ContentNode["times"];
        GameObject newTimeTableRoot = Instantiate(Resources.Load<GameObject>("AlbTimetable"), StopListParent);

        // Each time entry clones this HourLine template, which is destroyed at the end. For
        // example, an entry with hour 7 and minutes [5, 30] gives the label "7h" and the cells
        // "05" and "30".
        GameObject hourLineSample = newTimeTableRoot.transform.Find("VerticalLayout/HourLine").gameObject;
        for (int i = 0; i < times.Count; i++)
        {
            // Set Hour
            GameObject hourLine = Instantiate(hourLineSample, hourLineSample.transform.parent);
            hourLine.transform.Find("Hour").GetComponent<Text>().text = times[i]["hour"] + "h";

            GameObject minuteSample = hourLine.transform.Find("MinutesGrid/Minute").gameObject;

            //Part minutes
            for (int j = 0; j < times[i]["minutes"].Count; j++)
            {
                GameObject minute = Instantiate(minuteSample, minuteSample.transform.parent);
                // Minutes are padded to two digits, so 5 becomes "05".
                minute.GetComponent<Text>().text = times[i]["minutes"][j].AsInt.ToString("00");
            }

            // The Minute template was copied along with the hour line, so each clone removes its
            // own copy.
            Destroy(minuteSample);
        }

        (newTimeTableRoot.transform as RectTransform).SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 0);
        newTimeTableRoot.transform.Find("Line").GetComponent<Image>().color = _currentStyle.GetColor(FicheTransport_MobilityStyle.color);
        newTimeTableRoot.transform.GetComponentInChildren<VerticalLayoutGroup>().SetLayoutVertical();

        // On nettoie
        Destroy(hourLineSample);

        if (newTimeTableRoot != null) newTimeTableRoot.GetComponent<ContentFitterRefresh>().RefreshContentFitters();

        // Placed directly after the stop's row: a row at sibling index 4 puts the timetable at
        // index 5.
        if (_mobItems.ContainsKey(node) && _mobItems[node] != null) newTimeTableRoot.transform.SetSiblingIndex(_mobItems[node].transform.GetSiblingIndex() + 1);

        // Returned at height 0; Select gives it its height.
        return newTimeTableRoot.transform as RectTransform;
    }

    public IEnumerator OnOpen()
    {
        Vector2 openPos;
        if (AlbatreMenuManager.IsSecondaryElement(CurrentData))
            openPos = new Vector2(1440f, 0f);
        else
            openPos = Vector2.zero;

        // Slides in over 0.15 s to x 1440 for secondary elements, or to 0 otherwise.
        UIAnim_GoToPosition anim = new UIAnim_GoToPosition(.15f, RectTr, openPos, InterpolationType.Lerp);
        yield return anim.DoAnimation();
    }

    public IEnumerator OnClose()
    {
        // Stops an InitStops run that is still filling the list.
        StopAllCoroutines();

        BaseApplication app = BaseApplication.GetInstance();

        AlbStopPointPopup.CloseAll();

        _outwardSelected = true;

        // Hides the outward nodes and, if a return node was found, the return node and its stops,
        // so nothing shown by this panel stays on the 3D display.
        app.Disp3D.HideData(CurrentData.Children);

        // reset direction bloc
        if (_returnNode != null)
        {
            app.Disp3D.HideData(_returnNode, false);
            app.Disp3D.HideData(_returnNode.Children);
        }

        //close
        Vector2 closedPos;
        // Closes to x 1920 for secondary elements, or to -480 for others.
        if (AlbatreMenuManager.IsSecondaryElement(CurrentData))
            closedPos = new Vector2(1920f, 0f);
        else
            closedPos = new Vector2(-480f, 0f);

        UIAnim_GoToPosition anim = new UIAnim_GoToPosition(.15f, RectTr, closedPos, InterpolationType.Lerp);
        yield return anim.DoAnimation();
        try
        {
            Destroy(gameObject);
        }
        catch
        {
            /* ignored */
        }
    }

    // on va de inbound à outbound et vice versa (parcours)
    private void OnSwitchDirection()
    {
        // Stops any running InitStops before a new one starts, because both would write to the
        // same dictionaries and list.
        StopAllCoroutines();

        BaseApplication app = BaseApplication.GetInstance();
        AlbStopPointPopup.CloseAll();

        // check selected direction
        if (_outwardSelected)
        {
            // Going from outward to return: hides the line node and its stops, shows the return
            // node and its stops, then hides the return stops without times.
            app.Disp3D.HideData(CurrentData, false);
            app.Disp3D.HideData(CurrentData.Children);

            app.Disp3D.ShowData(_returnNode, false, false);
            app.Disp3D.ShowData(_returnNode.Children);
            HideStopsWithoutTimes(_returnNode);
        }
        else
        {
            app.Disp3D.ShowData(CurrentData, false, false);
            app.Disp3D.ShowData(CurrentData.Children);
            HideStopsWithoutTimes(CurrentData);

            app.Disp3D.HideData(_returnNode, false);
            app.Disp3D.HideData(_returnNode.Children);
        }

        // Flipped after the display changes and before InitStops, which reads it to choose which
        // direction to list.
        _outwardSelected = !_outwardSelected;

        StartCoroutine(InitStops());

        DataNode node = CurrentData;
        if (!_outwardSelected) node = _returnNode;

        //Update direction bloc.
        SetDirectionBloc(node);
    }

    /// <summary>
    /// With a direction value, the bloc shows it and the scroll area's top moves to -120; without
    /// one, the bloc is hidden and the top is at -70.
    /// </summary>
    private void SetDirectionBloc(DataNode node)
    {
        // Si c'est la page du transport on met en face la direction principale
        if (node.ContentNode != null && !string.IsNullOrEmpty(node.ContentNode[AlbFicheTransportData.direction.Value]))
        {
            direction.text = node.ContentNode[AlbFicheTransportData.direction.Value];

            directionBloc.SetActive(true);
            scrollRT.offsetMax = new Vector2(0, -120);
        }
        else
        {
            directionBloc.SetActive(false);
            scrollRT.offsetMax = new Vector2(0, -70);
        }
    }

    public void Select(DataNode node)
    {
        if (!_timeTableByStop.ContainsKey(node))
            return;

        // Built on first selection only; later selections reuse it.
        if (_timeTableByStop[node] == null)
            _timeTableByStop[node] = CreateTimeTable(node);

        // On update tout les timetables pour mettre la couleur correspondante.
        foreach (DataNode element in _timeTableByStop.Keys)
        {
            // Only the selected timetable gets a non-zero target, the height of its VerticalLayout
            // rounded up (243.4 becomes 244). Every other built timetable collapses to 0.
            int sizeUpdated = 0;
            if (element == node)
                sizeUpdated = Mathf.CeilToInt((_timeTableByStop[node].Find("VerticalLayout") as RectTransform).rect.height);

            if (_timeTableByStop[element] == null) continue;

            // Skips timetables already at their target height.
            if (_timeTableByStop[element].rect.height == sizeUpdated) continue;

            _timeTableByStop[element].SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, sizeUpdated);
            _timeTableByStop[element].GetComponent<ContentFitterRefresh>().RefreshContentFitters();
        }

        // Rebuilds the list layout and its parent's layout immediately, so row positions are
        // current before SnapTo measures them.
        StopListParent.GetComponent<VerticalLayoutGroup>().SetLayoutVertical();
        LayoutRebuilder.ForceRebuildLayoutImmediate(StopListParent);
        StopListParent.parent.GetComponent<VerticalLayoutGroup>().SetLayoutVertical();
        LayoutRebuilder.ForceRebuildLayoutImmediate(StopListParent.parent as RectTransform);
        
        if (_mobItems.ContainsKey(node))
            SnapTo(_mobItems[node].transform as RectTransform);
    }

    public void SnapTo(RectTransform target)
    {
        // Forces the canvases to update so the positions read below are current.
        Canvas.ForceUpdateCanvases();

        RectTransform content = StopListParent.parent as RectTransform;
        // The vertical gap between the content origin and the target row, in the scroll view's
        // local space. Assigning it to the content moves the row to the top, shifted by 10 px; x
        // is zeroed so only vertical scrolling happens.
        Vector2 offset = (Vector2)scrollRT.transform.InverseTransformPoint(content.position) - (Vector2)scrollRT.transform.InverseTransformPoint(target.position);
        
        offset.x = 0f;
        offset.y -= 10f;
        content.anchoredPosition = offset;
    }

    /// <summary>
    /// Does nothing, so the selected timetable stays expanded until another stop is selected.
    /// </summary>
    public void Deselect(DataNode node)
    {
    }
}
