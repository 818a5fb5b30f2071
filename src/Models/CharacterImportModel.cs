/*
 * Holds the settings for a character image import: input image paths, one output path, the import
 * parameters and a source version. The constructor wires four commands that edit the input list
 * and fill paths from the platform file pickers. A pick writes into InputFiles or OutputFile
 * through the property setters.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Windows.Input;
using Avalonia.Controls;
using Avalonia.Platform.Storage;
using BELTEZA.Game.Editors.Shared.Services;
using BELTEZA.Game.RPG.Importer.Models.Characters;
using BELTEZA.Game.RPG.Models.Characters;
using BELTEZA.Game.Shared.Extensions;
using BELTEZA.Game.Shared.Models;
using Newtonsoft.Json;
using ReactiveUI;

namespace BELTEZA.Game.RPG.Importer.Models;

public class CharacterImportModel : Observable
{

    /// <summary>
    /// Each entry wraps one input path; rows added by AddInputFileCommand start empty until a file
    /// is picked into them.
    /// </summary>
    private BulkObservableCollection<ValueContainer<string>> inputFiles =
        new BulkObservableCollection<ValueContainer<string>>();

    public BulkObservableCollection<ValueContainer<string>> InputFiles { get => inputFiles; set => UpdateProperty(ref inputFiles, value); }

    private string outputFile;

    public string OutputFile { get => outputFile; set => UpdateProperty(ref outputFile, value); }

    /// <summary>
    /// Starts as RPGMakerCharacterParameters; setting Version never replaces this object.
    /// </summary>
    private CharacterParameters parameters = new RPGMakerCharacterParameters();

    public CharacterParameters Parameters { get => parameters; set => UpdateProperty(ref parameters, value); }

    private CharacterVersion version = CharacterVersion.Unknown;
    /// <summary>
    /// Parameters is named in the update call along with Version, but only the version field is
    /// written.
    /// </summary>
    public CharacterVersion Version { get => version; set => UpdateProperty(ref version, value, nameof(Version), nameof(Parameters)); }

    /// <summary>
    /// Both JSON serializers skip the commands, so a serialized model carries only its data
    /// properties.
    /// </summary>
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

    public CharacterImportModel()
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
    /// With several files picked, the first fills the row the command ran for and each further file
    /// is appended as a new row; picking three files into one empty row leaves that row plus two
    /// new ones. A cancelled or empty pick changes nothing.
    /// </summary>
    private async void SetInputFile(ValueContainer<string> container)
    {
        // Input Image File
        var result = await TopLevel.GetTopLevel(App.Shell).StorageProvider.OpenFilePickerAsync(new() { 
            AllowMultiple = true,
            FileTypeFilter = [ new FilePickerFileType(TranslationService.Instance.GetTranslatedValue("Image files")) { Patterns = ["*.png", "*.bmp"] } ] 
        });

        if (result?.Any() ?? false)
        {
            // TryGetLocalPath yields null for items without a local path, so a row can end up
            // holding null.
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

        // A cancelled dialog returns null, which this check treats like an empty name, leaving
        // OutputFile unchanged.
        if (!string.IsNullOrEmpty(result?.Name))
        {
            OutputFile = result.TryGetLocalPath();
        }
    }
}
