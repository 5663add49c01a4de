/// <summary>
/// Declares the configurable keys of the AlbFullDiapo slideshow, each tagged with the Albatre
/// template and the main menu type. The style class adds a pagination chip image and its colour;
/// the data class adds a node array of media.
/// </summary>
public class AlbFullDiapoStyle : InfosEnum
{
    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Style;
    }

    public override string GetRefClassName()
    {
        return "AlbFullDiapo";
    }

    public override MenuType GetMenuType()
    {
        return MenuType.Main;
    }

    public AlbFullDiapoStyle(string name, InfosType type, string desc)
        :base(name, type, desc, Template.Albatre)
    {}

    public static AlbFullDiapoStyle PageChip = new AlbFullDiapoStyle("AlbFullDiapo_pageChip", InfosType.Image, "Puce utilisée pour la pagination");
    /// <summary>
    /// A separate colour key, so the chip image and its tint are set independently.
    /// </summary>
    public static AlbFullDiapoStyle PageChip_Color = new AlbFullDiapoStyle("AlbFullDiapo_pageChip_color", InfosType.Color, "Couleur de la puce");
}

public class AlbFullDiapoData : InfosEnum
{
    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Data;
    }

    public override string GetRefClassName()
    {
        return "AlbFullDiapo";
    }

    public override MenuType GetMenuType()
    {
        return MenuType.Main;
    }

    public AlbFullDiapoData(string name, InfosType type, string desc)
        : base(name, type, desc, Template.Albatre)
    {
    }

    /// <summary>
    /// Registered under the string "medias", although the field is named image.
    /// </summary>
    public static AlbFullDiapoData image = new AlbFullDiapoData("medias", InfosType.NodeArray, "Tableau des medias");
}
