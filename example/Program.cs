/*
 * The scene's part: builds MainCanvas (with FullMenu) and the application object, steps frames
 * until idle and prints the active hierarchy and the 3D display. Then reads lines from standard
 * input: "click <path of a Button>" or "go <url>", dumping again after each.
 */
using System;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class Scene
{
    public static GameObject Canvas { get; private set; }

    public static BaseApplication Build(string pDataFile)
    {
        // Kills every object of an earlier build and drops its coroutines, so Find and Dump see
        // only this scene.
        Engine.Reset();
        Canvas = new GameObject("MainCanvas");
        Canvas.AddComponent<Canvas>();
        new GameObject("FullMenu").transform.SetParent(Canvas.transform);
        GameObject app = new GameObject("Application");
        // The three components share one object because BaseApplication.Awake fetches the other
        // two with GetComponent on its own object.
        app.AddComponent<Disp3D>();
        app.AddComponent<AlbatreMenuManager>();
        BaseApplication application = app.AddComponent<BaseApplication>();
        // Both fields are set before any frame runs, so Start sees them; a null DataFile makes
        // Start read the Data resource instead of a file.
        application.MainCanvas = Canvas;
        application.DataFile = pDataFile;
        return application;
    }

    /// <summary>
    /// The object at a path such as "MainCanvas/FullMenu", or null.
    /// </summary>
    public static GameObject Find(string pPath)
    {
        if (pPath == Canvas.name) return Canvas;
        if (!pPath.StartsWith(Canvas.name + "/")) return null;
        // "MainCanvas/FullMenu" leaves "FullMenu" for Transform.Find, which takes the first child
        // of each name, active or not, so a button that Dump hides can still be clicked.
        return Canvas.transform.Find(pPath.Substring(Canvas.name.Length + 1))?.gameObject;
    }

    public static string Run(string pLine)
    {
        // Splitting into at most two parts keeps spaces inside the argument, so "click
        // MainCanvas/A B" targets "MainCanvas/A B"; a one-word line falls to the error.
        string[] words = pLine.Trim().Split(' ', 2);
        if (words.Length == 2 && words[0] == "go")
            BaseApplication.GetInstance().MenuMgr.NavigateTo(words[1]);
        else if (words.Length == 2 && words[0] == "click" && Find(words[1])?.GetComponent<Button>() is Button button)
            button.onClick.Invoke();
        else
            return "error: unknown command or button: " + pLine + "\n";
        // Frames run until idle so animations finish before the dump; an unknown url only logs a
        // warning and still dumps.
        Engine.RunUntilIdle();
        return Dump();
    }

    public static string Dump()
    {
        StringBuilder text = new StringBuilder();
        Dump(Canvas.transform as RectTransform, "", text);
        text.Append("3D display:");
        // Shown has no fixed order, so the urls are sorted ordinally to keep the output
        // repeatable.
        foreach (string url in BaseApplication.GetInstance().Disp3D.Shown.Select(n => n.Url).OrderBy(u => u, StringComparer.Ordinal))
            text.Append(' ').Append(url);
        return text.Append('\n').ToString();
    }

    private static void Dump(RectTransform pTransform, string pIndent, StringBuilder pText)
    {
        // An inactive object hides its whole subtree, even children that are active themselves.
        if (!pTransform.gameObject.activeSelf) return;
        pText.Append($"{pIndent}{pTransform.name} ({pTransform.anchoredPosition.x}, {pTransform.anchoredPosition.y}) h{pTransform.rect.height}");
        Text label = pTransform.GetComponent<Text>();
        if (label != null && label.text != "") pText.Append($" \"{label.text}\"");
        Image image = pTransform.GetComponent<Image>();
        if (image != null)
            pText.Append($" #{(int)(image.color.r * 255):X2}{(int)(image.color.g * 255):X2}{(int)(image.color.b * 255):X2}");
        pText.Append('\n');
        for (int i = 0; i < pTransform.childCount; i++)
            Dump(pTransform.GetChild(i) as RectTransform, pIndent + "  ", pText);
    }
}

public static class Program
{
    public static void Main(string[] args)
    {
        Scene.Build(args.Length > 0 ? args[0] : null);
        Engine.RunUntilIdle();
        Console.Write(Scene.Dump());
        string line;
        while ((line = Console.ReadLine()) != null)
            if (line.Trim() != "") Console.Write(Scene.Run(line));
    }
}
