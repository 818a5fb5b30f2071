using System;
using BELTEZA.Game.RPG.Models.Tilesets;
using Newtonsoft.Json;

namespace BELTEZA.Game.RPG.Importer.Models.Tilesets;

public class RPGMakerTilesetParameters : TilesetParameters
{
    private bool isMZ;
    [JsonIgnore]
    public bool IsMZ { get => isMZ; set => UpdateProperty(ref isMZ, value); }

    public override int[] SupportedTileSizes => Version switch
    {
        TilesetVersion.RPGMakerXP or TilesetVersion.RPGMakerVX or TilesetVersion.RPGMakerVXAce => [32],
        TilesetVersion.RPGMakerMV => [48],
        TilesetVersion.MZ => [48, 32, 24, 16],
        _ => [],
    };

    public override void Export(TilesetImportModel model) => throw new NotImplementedException();
}
