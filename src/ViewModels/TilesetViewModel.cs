using BELTEZA.Game.RPG.Importer.Models;
using BELTEZA.Game.Shared.Extensions;
using BELTEZA.Game.Shared.Models;
using ReactiveUI;
using System;
using System.Collections.Specialized;
using System.Windows.Input;
using BELTEZA.Game.Editors.Shared.Services;
using Task = System.Threading.Tasks.Task;
using System.IO;

namespace BELTEZA.Game.RPG.Importer.ViewModels
{
    /// <summary>
    /// This is the tileset tab. Convert, Reset and Save are available only while items exist and no
    /// conversion is running.
    /// </summary>
    public class TilesetViewModel : TabItemViewModel<TilesetImportModel>
    {
        /// <summary>
        /// Items.Count is read through IsEnabled, so every collection change must raise IsEnabled;
        /// OnItemsCollectionChanged does this.
        /// </summary>
        public override bool IsEnabled => base.IsEnabled && Items.Count > 0;

        public TilesetVersion SelectedTilesetVersion
        {
            get => selectedTilesetVersion;
            set => UpdateProperty(ref selectedTilesetVersion, value, nameof(SelectedTilesetVersion));
        }

        private TilesetVersion selectedTilesetVersion = TilesetVersion.MZ;

        /// <summary>
        /// Gets the name of the tab.
        /// </summary>
        public override string Name => TranslationService.Instance.GetTranslatedValue("Tileset");

        /// <summary>
        /// Gets the command to add an item.
        /// </summary>
        public ICommand AddCommand { get; }

        /// <summary>
        /// Gets the command to clone an item.
        /// </summary>
        public ICommand CloneCommand { get; }

        /// <summary>
        /// Gets the command to remove an item.
        /// </summary>
        public ICommand RemoveCommand { get; }

        /// <summary>
        /// Gets the items to show in the grid.
        /// </summary>
        private BulkObservableCollection<TilesetImportModel> Items { get; } = new();

        public TilesetViewModel()
        {
            AddCommand = ReactiveCommand.Create(AddItem);
            CloneCommand = ReactiveCommand.Create<TilesetImportModel>(CloneItem);
            RemoveCommand = ReactiveCommand.Create<TilesetImportModel>(RemoveItem);

            Items.CollectionChanged += OnItemsCollectionChanged;
        }

        protected override void Convert()
        {
            // Each item is exported separately, so a failure shows a dialog and the loop carries
            // on with the next item. This runs on a worker thread through ConvertAsync.
            for (int index = 0; index < Items.Count; index++)
            {
                try
                {
                    Items[index].Parameters.Export(Items[index]);
                }
                catch (FileNotFoundException e)
                {
                    ShowOK(
                        TranslationService.Instance.GetTranslatedValue("Error"),
                        TranslationService.Instance.GetTranslatedValue("The file does not exist: ") + e.FileName);
                }
                catch (ArgumentException)
                {
                    ShowOK(
                        TranslationService.Instance.GetTranslatedValue("Error"),
                        TranslationService.Instance.GetTranslatedValue("An output file is needed to complete this operation."));
                }
                catch (Exception e)
                {
                    ShowOK(
                        TranslationService.Instance.GetTranslatedValue("Error"),
                        TranslationService.Instance.GetTranslatedValue("An unknown error occured:" + Environment.NewLine + Environment.NewLine + e.Message));
                }
            }
        }

        protected override async void Load()
        {
            var loadedItems = await LoadData();
            
            if (loadedItems is not null)
            {
                // LoadData has already reset the list when a file was read, so the loaded items
                // replace the old ones rather than being appended to them.
                foreach (var item in loadedItems)
                {
                    Items.Add(item);
                }
            }
        }

        protected override void Reset() => Items.Clear();

        protected override void Save() => SaveData(Items);

        /// <summary>
        /// Adds a tileset to the list.
        /// </summary>
        private void AddItem()
        {
            // A new entry starts with the currently selected version and one empty input file
            // slot.
            this.Items.Add(new TilesetImportModel()
            {
                Version = SelectedTilesetVersion,
                InputFiles = new()
                {
                    new(string.Empty),
                },
            });
        }

        /// <summary>
        /// Adds a clone of the given tileset.
        /// </summary>
        /// <param name="model">The <see cref="TilesetImportModel"/> to clone.</param>
        private void CloneItem(TilesetImportModel model) => this.Items.Insert(this.Items.IndexOf(model) + 1, model.Duplicate());

        /// <summary>
        /// Removes the given tileset.
        /// </summary>
        /// <param name="model">The <see cref="TilesetImportModel"/> to remove.</param>
        private void RemoveItem(TilesetImportModel model) => this.Items.Remove(model);

        /// <summary>
        /// Event handler that is called when the items collection has changed.
        /// </summary>
        private void OnItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(IsEnabled));
        }
    }
}
