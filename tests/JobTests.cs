/*
 * Exercises the transport menus of a Unity scene through a test harness: Scene.Build creates the
 * scene, Engine steps or runs its coroutines until idle, and assertions then read the hierarchy,
 * RectTransform geometry and the URLs that Disp3D reports as shown. Each test starts from a fresh
 * build, and the Start and Open helpers reach the menu manager through the BaseApplication
 * singleton. A navigation or click must be followed by running the engine before its results can
 * be checked. Test parallelization is disabled because the singleton, the scene and Console output
 * are shared by the whole process.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class JobTests
{
    /// <summary>
    /// The "(Clone)" suffix is the name Unity gives an instantiated prefab, so this path only
    /// resolves once the panel has been spawned.
    /// </summary>
    private const string Panel = "MainCanvas/FullMenu/AlbFicheTransport(Clone)";

    /// <summary>
    /// Runs until idle so the home page's coroutines have finished before any test navigates.
    /// </summary>
    private static AlbatreMenuManager Start()
    {
        Scene.Build(null);
        Engine.RunUntilIdle();
        return BaseApplication.GetInstance().MenuMgr;
    }

    /// <summary>
    /// Waiting for idle before the lookup means every row the panel builds over several frames is
    /// already present.
    /// </summary>
    private static AlbFicheTransport Open(string pUrl)
    {
        Start().NavigateTo(pUrl);
        Engine.RunUntilIdle();
        return Scene.Find(Panel).GetComponent<AlbFicheTransport>();
    }

    /// <summary>
    /// Sorted ordinally, so the expected strings do not depend on the order in which Disp3D lists
    /// its nodes.
    /// </summary>
    private static string Shown() =>
        string.Join(" ", BaseApplication.GetInstance().Disp3D.Shown.Select(n => n.Url).OrderBy(u => u, StringComparer.Ordinal));

    /// <summary>
    /// Children without a Text component are reported as "table", which is how timetable entries
    /// inserted between stop rows appear.
    /// </summary>
    private static string Rows(AlbFicheTransport pPanel) =>
        string.Join(",", Enumerable.Range(0, pPanel.StopListParent.childCount).Select(i => pPanel.StopListParent.GetChild(i))
            .Select(t => t.GetComponent<UnityEngine.UI.Text>()?.text ?? "table"));

    private static float Height(Transform pTransform) => ((RectTransform)pTransform).rect.height;

    [Fact]
    public void StartShowsTheHomePage()
    {
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        Scene.Build(null);
        int peak = 0;
        // Steps one frame at a time and records the highest number of parallel "Home" coroutines
        // seen in any frame.
        for (; !Engine.Idle; Engine.Step()) peak = Math.Max(peak, CoroutineObject.GetParallelCoroutine("Home"));
        RectTransform home = (RectTransform)Scene.Find("MainCanvas/AlbFirstPageList(Clone)").transform;
        Assert.Equal(8, home.childCount);
        Assert.Equal(0, home.anchoredPosition.x);
        // Exactly one line of console output may contain the "defined twice" message.
        Assert.Single(log.ToString().Split('\n'), l => l.Contains("defined twice"));
        Assert.Equal(6, peak);
    }

    [Fact]
    public void LeavingTheHomePageSlidesItOutAndDestroysIt()
    {
        AlbatreMenuManager menus = Start();
        RectTransform home = Scene.Find("MainCanvas/AlbFirstPageList(Clone)").GetComponent<RectTransform>();
        menus.NavigateTo("/home/more");
        Engine.RunUntilIdle();
        // Unity's bool conversion is false for a destroyed object, but its last anchored position
        // can still be read afterwards.
        Assert.False(home);
        Assert.Equal(-1920, home.anchoredPosition.x);
    }

    [Fact]
    public void OpeningALineShowsOneRowPerFrame()
    {
        Start().NavigateTo("/home/line1");
        AlbFicheTransport panel = Scene.Find(Panel).GetComponent<AlbFicheTransport>();
        List<int> counts = new List<int>();
        // Only 1, 2 and 3 appear as distinct counts, which shows that the rows are added one per
        // frame.
        for (; !Engine.Idle; Engine.Step()) counts.Add(panel.StopListParent.childCount);
        Assert.Equal(new[] { 1, 2, 3 }, counts.Distinct());
        Assert.Equal("Line 1|From the station to the beach|Direction|Beach|Arrêts", string.Join("|",
            panel.Name.text, panel.Description.text, panel.DirectionText.text, panel.direction.text, panel.StopsTitle.text));
        Assert.Equal(new Color(226 / 255f, 0, 26 / 255f), panel.background.color);
        Assert.True(panel.directionBloc.activeSelf && panel.switchDirection.gameObject.activeSelf);
        Assert.Equal(-120, panel.scrollRT.offsetMax.y);
        Assert.Equal("Station,Museum,Beach", Rows(panel));
        // Only the first row's Top connector and the last row's Bottom connector are hidden.
        Assert.Equal("False True True False", string.Join(" ", panel.StopListParent.GetChild(0).Find("Top").gameObject.activeSelf,
            panel.StopListParent.GetChild(0).Find("Bottom").gameObject.activeSelf,
            panel.StopListParent.GetChild(2).Find("Top").gameObject.activeSelf, panel.StopListParent.GetChild(2).Find("Bottom").gameObject.activeSelf));
        Assert.Equal("/home/line1/beach /home/line1/museum /home/line1/station", Shown());
    }

    [Fact]
    public void ALineWithoutTimesDescriptionOrReturnShowsAllItsStops()
    {
        AlbFicheTransport panel = Open("/home/line2");
        Assert.False(panel.Description.gameObject.activeSelf || panel.directionBloc.activeSelf || panel.switchDirection.gameObject.activeSelf);
        Assert.Equal(-70, panel.scrollRT.offsetMax.y);
        Assert.Equal("Park,School", Rows(panel));
        Assert.Equal("/home/line2/park /home/line2/school", Shown());
    }

    [Fact]
    public void SelectingAStopBuildsItsTimetableAfterItsRow()
    {
        AlbFicheTransport panel = Open("/home/line1");
        // The click targets the first stop row, Station, and Scene.Run returns a dump of the
        // resulting scene.
        string dump = Scene.Run("click " + Panel + "/Scroll/Content/Stops/AlbStopRow(Clone)");
        Assert.Equal("Station,table,Museum,Beach", Rows(panel));
        Assert.All(new[] { "\"7h\"", "\"05\"", "\"30\"" }, t => Assert.Contains(t, dump));
        Assert.Equal(80, Height(panel.StopListParent.GetChild(1)));
        float top = panel.StopListParent.parent.GetComponent<RectTransform>().anchoredPosition.y;
        Scene.Run("go /home/line1/museum");
        // Selecting Museum adds a second table but does not remove the first one. The heights then
        // show the first table collapsed to 0 and the new one at 40.
        Assert.Equal("Station,table,Museum,table,Beach", Rows(panel));
        Assert.Equal("0 40", Height(panel.StopListParent.GetChild(1)) + " " + Height(panel.StopListParent.GetChild(3)));
        Assert.Equal(top + 60, panel.StopListParent.parent.GetComponent<RectTransform>().anchoredPosition.y);
    }

    [Fact]
    public void SwitchingDirectionSwapsAndSwapsBack()
    {
        AlbFicheTransport panel = Open("/home/line1");
        Scene.Run("click " + Panel + "/Switch");
        Assert.Equal("Station|Beach,Station", panel.direction.text + "|" + Rows(panel));
        // In the return direction the panel's own return URL is also shown, alongside its two
        // stops.
        Assert.Equal("/home/line1/return /home/line1/return/beach /home/line1/return/station", Shown());
        Scene.Run("click " + Panel + "/Switch");
        Assert.Equal("Beach|Station,Museum,Beach", panel.direction.text + "|" + Rows(panel));
        Assert.Equal("/home/line1 /home/line1/beach /home/line1/museum /home/line1/station", Shown());
    }

    [Fact]
    public void OpeningAnotherLineClosesThePopup()
    {
        AlbFicheTransport panel = Open("/home/line1");
        GameObject stopPopup = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("AlbStopPointPopup"), Scene.Canvas.transform);
        Engine.Step();
        Scene.Run("go /home/line2");
        // Both the panel and the popup are destroyed, and the panel's last recorded x is -480.
        Assert.False(panel || stopPopup);
        Assert.Equal(-480, panel.RectTr.anchoredPosition.x);
        Assert.Equal("/home/line2/park /home/line2/school", Shown());
    }

    [Fact]
    public void NavigationRules()
    {
        AlbatreMenuManager menus = Start();
        // GetSideIndex gives -1 for the root and for unknown URLs, 0 for a line and 1 for a stop.
        Assert.Equal("-1 0 1 -1", string.Join(" ", new[] { "/home", "/home/line6", "/home/line1/station", "/nowhere" }.Select(AlbatreMenuManager.GetSideIndex)));
        // An unknown URL leaves the current URL unchanged.
        Scene.Run("go /nowhere");
        Assert.Equal("/home", menus.CurrentUrl);
        menus.NavigateTo("/home/line6");
        RectTransform panel = Scene.Find(Panel).GetComponent<RectTransform>();
        // The panel is first placed at 1920, and once the engine is idle it has slid to 1440.
        Assert.Equal(1920, panel.anchoredPosition.x);
        Engine.RunUntilIdle();
        Assert.Equal(1440, panel.anchoredPosition.x);
    }
}
