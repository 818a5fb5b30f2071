namespace BELTEZA.Game.RPG.Importer.Models;

/// <summary>
/// The source of a character row; the combo boxes bind it by index.
/// </summary>
public enum CharacterVersion
{
    Unknown,
    RM2K3,
    RPGMakerXP,
    RPGMakerVX,
    RPGMakerVXAce,
    RPGMakerMV,
    MZ,
}
