/*
 * The RPG Maker sheet kinds that a tileset row's inputs can be cut as.
 */
namespace BELTEZA.Game.RPG.Importer.Models.Tilesets;

public enum RPGMakerTileSheet
{
    A1,
    A2,
    A3,
    A4,
    A5,
    B,
    C,
    D,
    E,
}
