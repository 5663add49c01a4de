// The data tree, the style that colours a node, and the language texts.
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public class DataNode
{
    public string Id;
    public string Name;
    public string Url;
    public NodeBehaviour Behaviour;
    public JSONNode ContentNode;
    public List<DataNode> Children = new List<DataNode>();

    public DataNode(JSONNode pJson, DataNode pParent)
    {
        Id = pJson["id"];
        Name = pJson["name"];
        // A root with id "root" gets "/root", and its child "a" gets "/root/a".
        Url = (pParent == null ? "" : pParent.Url) + "/" + Id;
        // A missing "template" reads as "", which NavigateTo treats as a node to select rather
        // than open.
        Behaviour = new NodeBehaviour { MainTemplate = pJson["template"], Style = new Style(pJson["style"]) };
        ContentNode = pJson["content"];
        // Children are built depth-first from "children"; a missing array has Count 0.
        for (int i = 0; i < pJson["children"].Count; i++)
            Children.Add(new DataNode(pJson["children"][i], this));
    }

    public DataNode Find(string pUrl)
    {
        // The match is exact, case-sensitive and depth-first; with duplicate urls the first one
        // found wins.
        if (Url == pUrl) return this;
        foreach (DataNode child in Children)
        {
            DataNode found = child.Find(pUrl);
            if (found != null) return found;
        }
        return null;
    }
}

public class NodeBehaviour
{
    public string MainTemplate;
    public Style Style;
}

public class Style
{
    private readonly JSONNode mValues;

    public Style(JSONNode pValues)
    {
        mValues = pValues;
    }

    // "#RRGGBB" under the key's name; white when missing.
    public Color GetColor(InfosEnum pKey)
    {
        string hex = mValues[pKey.Value];
        // Anything but "#RRGGBB", including a missing key read as "", gives white; "#FF8000" gives
        // r 1, g 128/255 and b 0.
        if (hex.Length != 7 || hex[0] != '#') return Color.white;
        // Non-hex digits make Convert.ToInt32 throw a FormatException.
        int rgb = System.Convert.ToInt32(hex.Substring(1), 16);
        return new Color((rgb >> 16 & 255) / 255f, (rgb >> 8 & 255) / 255f, (rgb & 255) / 255f);
    }
}

public static class LanguageManager
{
    private static JSONNode sTexts;

    public static string GetValue(string pKey)
    {
        // The Language resource is parsed on the first call and kept for later ones.
        sTexts ??= JSON.Parse(Resources.Load<TextAsset>("Language").text);
        return sTexts[pKey];
    }
}
