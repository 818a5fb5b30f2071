/*
 * Holds the settings for a tileset image import: input image paths, one output path,
 * version-specific parameters and the source version. Changing Version rebuilds Parameters for
 * that version and carries the previous settings across. The constructor wires commands that edit
 * the input list and fill paths from the platform file pickers.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Avalonia.Controls;
using Avalonia.Platform.Storage;
using BELTEZA.Game.Editors.Shared.Services;
using BELTEZA.Game.RPG.Importer.Models.Tilesets;
using BELTEZA.Game.RPG.Models.Tilesets;
using BELTEZA.Game.Shared.Extensions;
using BELTEZA.Game.Shared.Models;
using Newtonsoft.Json;
using ReactiveUI;

namespace BELTEZA.Game.RPG.Importer.Models;

public class TilesetImportModel : Observable
{

    private BulkObservableCollection<ValueContainer<string>> inputFiles =
        new BulkObservableCollection<ValueContainer<string>>();

    public BulkObservableCollection<ValueContainer<string>> InputFiles { get => inputFiles; set => UpdateProperty(ref inputFiles, value); }

    private string outputFile;

    public string OutputFile { get => outputFile; set => UpdateProperty(ref outputFile, value); }

    /// <summary>
    /// Stays null until Version is set to one of the versions the setter handles.
    /// </summary>
    private TilesetParameters parameters;

    public TilesetParameters Parameters { get => parameters; set => UpdateProperty(ref parameters, value); }

    private TilesetVersion version = TilesetVersion.Unknown;

    public TilesetVersion Version { get => version; set
        {
            // The rebuild runs only when UpdateProperty reports a changed value, so assigning the
            // current version keeps the existing Parameters object.
            if (UpdateProperty(ref version, value, nameof(Version), nameof(Parameters)))
            {
                // Set correct Parameter type
                TilesetParameters newParams = null;
                // Any version not listed, such as Unknown, leaves newParams null, so Parameters is
                // cleared.
                switch (Version)
                {
                    case TilesetVersion.RPGMakerMV:
                    case TilesetVersion.MZ:
                    case TilesetVersion.RPGMakerXP:
                    case TilesetVersion.RPGMakerVX:
                    case TilesetVersion.RPGMakerVXAce:
                        // IsMZ is true only for MZ; the other four versions share the same
                        // parameter type with IsMZ false.
                        newParams = new RPGMakerTilesetParameters() { IsMZ = Version == TilesetVersion.MZ };
                        if (parameters != null)
                        {
                            // Copies the old settings onto the new object by serializing them and
                            // populating from the result. Switching from VXAce to MZ keeps the
                            // earlier tile size and other values.
                            newParams.Populate(parameters.Serialize());
                        }
                        // Version is assigned after the copy, so the copied data cannot leave the
                        // previous version in place.
                        newParams.Version = Version;
                        // The check uses the new object's SupportedTileSizes after Version is set.
                        // An unsupported tile size snaps to the first supported one, or to the
                        // type default if the list is empty, unless IgnoreTileSizeRestrictions is
                        // set.
                        if (!newParams.IgnoreTileSizeRestrictions && !newParams.SupportedTileSizes.Contains(newParams.TileSize))
                        {
                            newParams.TileSize = newParams.SupportedTileSizes.FirstOrDefault();
                        }
                        break;
                }

                // Goes through the property setter, so the new object, or null, replaces the old
                // one as a single property update.
                Parameters = newParams;
            }
        }
    }

    [JsonIgnore]
    [System.Text.Json.Serialization.JsonIgnore]
    public ICommand AddInputFileCommand { get; }
    [JsonIgnore]
    [System.Text.Json.Serialization.JsonIgnore]
    public ICommand RemoveInputFileCommand { get; }
    [JsonIgnore]
    [System.Text.Json.Serialization.JsonIgnore]
    public ICommand SetInputFileCommand { get; }
    [JsonIgnore]
    [System.Text.Json.Serialization.JsonIgnore]
    public ICommand SetOutputFileCommand { get; }

    public TilesetImportModel()
    {
        AddInputFileCommand = ReactiveCommand.Create(() =>
        {
            InputFiles.Add(new ValueContainer<string>(string.Empty));
        });
        RemoveInputFileCommand = ReactiveCommand.Create<ValueContainer<string>>((o) =>
        {
            InputFiles.Remove(o);
        });
        SetInputFileCommand = ReactiveCommand.Create<ValueContainer<string>>(SetInputFile);
        SetOutputFileCommand = ReactiveCommand.Create(SetOutputFile);
    }

    /// <summary>
    /// The first picked file fills the row the command ran for and each further file becomes a new
    /// row; a cancelled pick changes nothing.
    /// </summary>
    private async void SetInputFile(ValueContainer<string> container)
    {
        // Input Image File
        var result = await TopLevel.GetTopLevel(App.Shell).StorageProvider.OpenFilePickerAsync(new()
        {
            AllowMultiple = true,
            FileTypeFilter = [new FilePickerFileType(TranslationService.Instance.GetTranslatedValue("Image files")) { Patterns = ["*.png", "*.bmp"] }]
        });

        if (result?.Any() ?? false)
        {
            container.Data = result.FirstOrDefault().TryGetLocalPath();

            for (int i = 1; i < result.Count; i++)
            {
                InputFiles.Add(new ValueContainer<string>(result[i].TryGetLocalPath()));
            }
        }
    }

    private async void SetOutputFile()
    {
        // Output Image File
        var result = await TopLevel.GetTopLevel(App.Shell).StorageProvider.SaveFilePickerAsync(new()
        {
            FileTypeChoices = [new FilePickerFileType(TranslationService.Instance.GetTranslatedValue("Image files")) { Patterns = ["*.png"] }]
        });

        // Only PNG is offered; a cancelled dialog returns null and leaves OutputFile unchanged.
        if (!string.IsNullOrEmpty(result?.Name))
        {
            OutputFile = result.TryGetLocalPath();
        }
    }
}
