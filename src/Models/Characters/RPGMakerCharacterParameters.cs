using System;
using BELTEZA.Game.RPG.Models.Characters;

namespace BELTEZA.Game.RPG.Importer.Models.Characters;

public class RPGMakerCharacterParameters : CharacterParameters
{
    public override void Export(CharacterImportModel model) => throw new NotImplementedException();
}
