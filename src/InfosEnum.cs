// The base of every style and data key, its enums, and the contract of every menu.
using System.Collections;
using UnityEngine;

public enum EnumerationType { Style, Data }

public enum MenuType { Main }

public enum InfosType { String, Image, Color, NodeArray }

public enum Template { Albatre }

public abstract class InfosEnum
{
    // The name the key is stored under in a node's style or content data.
    public string Value { get; }
    public InfosType Type { get; }
    public string Description { get; }
    public Template Template { get; }

    protected InfosEnum(string name, InfosType type, string desc, Template template)
    {
        Value = name;
        Type = type;
        Description = desc;
        Template = template;
    }

    public abstract EnumerationType GetEnumType();

    public abstract string GetRefClassName();

    public abstract MenuType GetMenuType();
}

public interface IMenu<out TStyle, out TData> where TStyle : InfosEnum where TData : InfosEnum
{
    RectTransform RectTr { get; set; }
    DataNode CurrentData { get; set; }
    bool IsSelected { get; set; }
    bool IsPopup { get; }

    void Init(DataNode pDesc, Transform pParent, Style pStyle);
    IEnumerator OnOpen();
    IEnumerator OnClose();
    void Select(DataNode pNode);
    void Deselect(DataNode pNode);
}
