using BELTEZA.Game.RPG.Importer.Models;
using BELTEZA.Game.Shared.Models;

namespace BELTEZA.Game.RPG.Models.Characters;

/// <summary>
/// The settings of a character row, and the conversion that writes its output.
/// </summary>
public abstract class CharacterParameters : Observable
{
    /// <summary>
    /// Writes the row's output file from its input files.
    /// </summary>
    public abstract void Export(CharacterImportModel model);
}
