/*
 * A tab view model manages a list of character import entries, with commands to add, clone and
 * remove them. Each entry starts with the version picked in SelectedCharacterVersion. Any change
 * to the list raises a change notice for IsEnabled, because that value depends on the list having
 * entries. Convert exports each entry in turn, and Load, Save and Reset fill, persist and clear
 * the same list.
 */
using BELTEZA.Game.Editors.Shared.Services;
using BELTEZA.Game.RPG.Importer.Models;
using BELTEZA.Game.Shared.Extensions;
using BELTEZA.Game.Shared.Models;
using ReactiveUI;
using System;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace BELTEZA.Game.RPG.Importer.ViewModels;

public class CharacterViewModel : TabItemViewModel<CharacterImportModel>
{
    private CharacterVersion selectedCharacterVersion = CharacterVersion.RM2K3;
    private BulkObservableCollection<CharacterImportModel> Items { get; } = new BulkObservableCollection<CharacterImportModel>();

    /// <summary>
    /// The tab counts as enabled only when the base allows it and at least one entry exists.
    /// </summary>
    public override bool IsEnabled => base.IsEnabled && Items.Count > 0;
    public CharacterVersion SelectedCharacterVersion
    {
        get => selectedCharacterVersion;
        set => UpdateProperty(ref selectedCharacterVersion, value);
    }
    public override string Name => TranslationService.Instance.GetTranslatedValue("Character");

    public ICommand AddCommand { get; }
    public ICommand CloneCommand { get; }
    public ICommand RemoveCommand { get; }

    public CharacterViewModel()
    {
        AddCommand = ReactiveCommand.Create(AddItem);
        CloneCommand = ReactiveCommand.Create<CharacterImportModel>(CloneItem);
        RemoveCommand = ReactiveCommand.Create<CharacterImportModel>(RemoveItem);

        // IsEnabled reads Items.Count, so every list change must raise its notice or bound views
        // keep a stale state.
        Items.CollectionChanged += OnItemsCollectionChanged;
    }

    protected override void Convert()
    {
        // Each entry is exported on its own, so a failure shows a message and the loop goes on to
        // the next entry.
        for (int i = 0; i < Items.Count; i++)
        {
            try
            {
                Items[i].Parameters.Export(Items[i]);
            }
            catch (System.IO.FileNotFoundException ex)
            {
                ShowOK(TranslationService.Instance.GetTranslatedValue("Error"), TranslationService.Instance.GetTranslatedValue("The file does not exist: ") + ex.FileName);
                continue;
            }
            catch (ArgumentException)
            {
                ShowOK(TranslationService.Instance.GetTranslatedValue("Error"), TranslationService.Instance.GetTranslatedValue("An output file is needed to complete this operation."));
                continue;
            }
            catch (Exception ex)
            {
                ShowOK(TranslationService.Instance.GetTranslatedValue("Error"), TranslationService.Instance.GetTranslatedValue("An unknown error occured:" + Environment.NewLine + Environment.NewLine + ex.Message));
                continue;
            }
        }
    }

    protected override async void Load()
    {
        // Loaded entries are appended to the current list without clearing it first, and a null
        // result adds nothing.
        var loadedItems = await LoadData();
        if (loadedItems != null)
            foreach (var item in loadedItems)
                Items.Add(item);
    }

    protected override void Reset()
    {
        Items.Clear();
    }

    protected override void Save()
    {
        SaveData(Items);
    }

    private void AddItem()
    {
        // A new entry starts with one empty input-file slot to fill in.
        Items.Add(new CharacterImportModel { 
            Version = SelectedCharacterVersion,
            InputFiles = new BulkObservableCollection<ValueContainer<string>>() {  new ValueContainer<string>(string.Empty) } 
        });
    }

    private void CloneItem(CharacterImportModel model)
    {
        // The copy goes directly after the original, so a model at index 2 gets its duplicate at
        // index 3.
        Items.Insert(Items.IndexOf(model) + 1, model.Duplicate());
    }

    private void RemoveItem(CharacterImportModel model)
    {
        Items.Remove(model);
    }

    private void OnItemsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        RaisePropertyChanged(nameof(IsEnabled));
    }
}
