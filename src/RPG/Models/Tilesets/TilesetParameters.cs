using BELTEZA.Game.RPG.Importer.Models;
using BELTEZA.Game.Shared.Models;
using Newtonsoft.Json;

namespace BELTEZA.Game.RPG.Models.Tilesets;

/// <summary>
/// The settings of a tileset row, and the conversion that writes its output.
/// </summary>
public abstract class TilesetParameters : Observable
{
    private bool ignoreTileSizeRestrictions;
    public bool IgnoreTileSizeRestrictions { get => ignoreTileSizeRestrictions; set => UpdateProperty(ref ignoreTileSizeRestrictions, value); }

    private int tileSize;
    public int TileSize { get => tileSize; set => UpdateProperty(ref tileSize, value); }

    private TilesetVersion version;
    public TilesetVersion Version { get => version; set => UpdateProperty(ref version, value, nameof(Version), nameof(SupportedTileSizes)); }

    /// <summary>
    /// The tile sizes the version allows; it follows the version and is not saved.
    /// </summary>
    [JsonIgnore]
    public abstract int[] SupportedTileSizes { get; }

    /// <summary>
    /// Writes the row's output file from its input files.
    /// </summary>
    public abstract void Export(TilesetImportModel model);
}
