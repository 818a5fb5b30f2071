using System;
using BELTEZA.Game.RPG.Models.Tilesets;
using Newtonsoft.Json;

namespace BELTEZA.Game.RPG.Importer.Models.Tilesets;

/// <summary>
/// The settings of an RPG Maker tileset row: which sheet its inputs are and the tile size they are cut at.
/// </summary>
public class RPGMakerTilesetParameters : TilesetParameters
{
    private RPGMakerTileSheet sheet;
    public RPGMakerTileSheet Sheet { get => sheet; set => UpdateProperty(ref sheet, value, nameof(Sheet), nameof(IsA3)); }

    /// <summary>
    /// An A3 sheet is read either as walls (Terraforming) or as whole tiles (Structural).
    /// </summary>
    [JsonIgnore]
    public bool IsA3 => Sheet == RPGMakerTileSheet.A3;

    private bool isStructural;
    public bool IsStructural { get => isStructural; set => UpdateProperty(ref isStructural, value, nameof(IsStructural), nameof(IsTerraforming)); }

    /// <summary>
    /// The other side of <see cref="IsStructural"/>, for the second radio button; the default.
    /// </summary>
    [JsonIgnore]
    public bool IsTerraforming { get => !IsStructural; set => IsStructural = !value; }

    /// <summary>
    /// Shows the MZ tile-size choice; the row sets it from its version, so it is not saved.
    /// </summary>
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
