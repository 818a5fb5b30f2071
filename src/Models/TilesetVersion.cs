namespace BELTEZA.Game.RPG.Importer.Models;

/// <summary>
/// The source of a tileset row; the combo boxes bind it by index.
/// </summary>
public enum TilesetVersion
{
    Unknown,
    RPGMakerXP,
    RPGMakerVX,
    RPGMakerVXAce,
    RPGMakerMV,
    MZ,
}
