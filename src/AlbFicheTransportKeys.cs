// The style and data keys that AlbFicheTransport reads.
public class AlbFicheTransportStyle : InfosEnum
{
    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Style;
    }

    public override string GetRefClassName()
    {
        // AlbFicheTransportStyle and AlbFicheTransportData return the same name here, so
        // GetEnumType is what tells their keys apart.
        return "AlbFicheTransport";
    }

    public override MenuType GetMenuType()
    {
        return MenuType.Main;
    }

    /// <summary>
    /// Every key of this class carries Template.Albatre; only name, type and description vary.
    /// </summary>
    public AlbFicheTransportStyle(string name, InfosType type, string desc)
        : base(name, type, desc, Template.Albatre)
    {
    }

    /// <summary>
    /// Style.GetColor looks this name up in a node's "style" object, so {"AlbFicheTransport_color":
    /// "#FF0000"} gives red there.
    /// </summary>
    public static AlbFicheTransportStyle color = new AlbFicheTransportStyle("AlbFicheTransport_color", InfosType.Color, "Couleur de la ligne");
}

public class AlbFicheTransportData : InfosEnum
{
    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Data;
    }

    public override string GetRefClassName()
    {
        return "AlbFicheTransport";
    }

    public override MenuType GetMenuType()
    {
        return MenuType.Main;
    }

    public AlbFicheTransportData(string name, InfosType type, string desc)
        : base(name, type, desc, Template.Albatre)
    {
    }

    /// <summary>
    /// Data keys use bare names, "description" and "direction", for a node's content, unlike the
    /// prefixed style keys.
    /// </summary>
    public static AlbFicheTransportData description = new AlbFicheTransportData("description", InfosType.String, "Description de la ligne");
    public static AlbFicheTransportData direction = new AlbFicheTransportData("direction", InfosType.String, "Direction de la ligne");
}

/// <summary>
/// Same pattern as AlbFicheTransportStyle, with its own reference name and a colour key prefixed by
/// it.
/// </summary>
public class FicheTransport_MobilityStyle : InfosEnum
{
    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Style;
    }

    public override string GetRefClassName()
    {
        return "FicheTransport_Mobility";
    }

    public override MenuType GetMenuType()
    {
        return MenuType.Main;
    }

    public FicheTransport_MobilityStyle(string name, InfosType type, string desc)
        : base(name, type, desc, Template.Albatre)
    {
    }

    /// <summary>
    /// Looked up as "FicheTransport_Mobility_color" in a node's style; a missing entry gives white
    /// through Style.GetColor.
    /// </summary>
    public static FicheTransport_MobilityStyle color = new FicheTransport_MobilityStyle("FicheTransport_Mobility_color", InfosType.Color, "Couleur des horaires");
}
