using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Platform.Storage;
using Avalonia.Threading;
using DynamicData;
using BELTEZA.Game.Editors.Shared.Services;
using BELTEZA.Game.Editors.Shared.ViewModels;
using BELTEZA.Game.Shared.Extensions;
using Newtonsoft.Json;
using ReactiveUI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace BELTEZA.Game.RPG.Importer.ViewModels
{
    /// <summary>
    /// Base ViewModel for converter tabs.
    /// </summary>
    public abstract class TabItemViewModel<T> : ViewModelBase, ITabItemViewModel
        where T : class
    {
        #region Commands
        /// <summary>
        /// The command called when the user wants to convert the sets.
        /// </summary>
        private ICommand convertCommand;

        /// <summary>
        /// The command called when the user wants to load a list of sets from a JSON file.
        /// </summary>
        private ICommand loadCommand;

        /// <summary>
        /// The command called when the user wants to reset the current values.
        /// </summary>
        private ICommand resetCommand;

        /// <summary>
        /// The command called when the user wants to save the list of sets to a JSON file.
        /// </summary>
        private ICommand saveCommand;
        #endregion

        #region Private Fields
        private bool isConverting = false;

        /// <summary>
        /// Flag to indicate whether or not the tab is currently selected.
        /// </summary>
        private bool isSelected = false;

        /// <summary>
        /// An optional related control to be used when moving a dialog popup.
        /// </summary>
        private static Control MovingDialog;
        private static double LastX;

        /// <summary>
        /// The last recorded position of the mouse.
        /// </summary>
        private static double LastY;

        public TabItemViewModel()
        {
            // Convert, Reset and Save are gated on IsEnabled, which a derived tab can narrow
            // further; Load is gated only on IsNotConverting, so loading stays available when
            // IsEnabled is false for other reasons.
            ConvertCommand = ReactiveCommand.Create(ConvertAsync, this.WhenAnyValue(i => i.IsEnabled));
            LoadCommand = ReactiveCommand.Create(Load, this.WhenAnyValue(i => i.IsNotConverting));
            ResetCommand = ReactiveCommand.Create(Reset, this.WhenAnyValue(i => i.IsEnabled));
            SaveCommand = ReactiveCommand.Create(Save, this.WhenAnyValue(i => i.IsEnabled));
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets the name of the tab.
        /// </summary>
        public abstract string Name { get; }

        /// <summary>
        /// Gets or sets a flag to indicate whether or not the tab is currently converting data.
        /// </summary>
        public bool IsConverting
        {
            get => isConverting;
            // Setting IsConverting also raises IsEnabled and IsNotConverting, since both are
            // computed from it and the command gates observe them through WhenAnyValue.
            set => UpdateProperty(ref isConverting, value, nameof(IsConverting), nameof(IsEnabled), nameof(IsNotConverting));
        }

        /// <summary>
        /// Gets a flag to indicate whether or not to the tab is enabled.
        /// </summary>
        public virtual bool IsEnabled => !IsConverting;

        /// <summary>
        /// Gets a flag to indicate whether or not the tab is currently converting data.
        /// </summary>
        /// <remarks>
        /// This should just be the inverse of IsConverting, but that causes binding conflicts.
        /// </remarks>
        public virtual bool IsNotConverting => !IsConverting;

        public bool IsSelected
        {
            get => isSelected;
            set => UpdateProperty(ref isSelected, value, nameof(IsSelected));
        }

        /// <summary>
        /// Gets a command to convert the sets.
        /// </summary>
        public ICommand ConvertCommand
        {
            get => convertCommand;
            protected set => UpdateProperty(ref convertCommand, value, nameof(ConvertCommand));
        }

        /// <summary>
        /// Gets a command to load a list of sets from a JSON file.
        /// </summary>
        public ICommand LoadCommand
        {
            get => loadCommand;
            protected set => UpdateProperty(ref loadCommand, value, nameof(LoadCommand));
        }

        /// <summary>
        /// Gets a command to reset the current values.
        /// </summary>
        public ICommand ResetCommand
        {
            get => resetCommand;
            protected set => UpdateProperty(ref resetCommand, value, nameof(ResetCommand));
        }

        /// <summary>
        /// Gets a command to save the list of sets to a JSON file.
        /// </summary>
        public ICommand SaveCommand
        {
            get => saveCommand;
            protected set => UpdateProperty(ref saveCommand, value, nameof(SaveCommand));
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Performs the conversion process.
        /// </summary>
        protected abstract void Convert();

        /// <summary>
        /// Resets the control to its default state.
        /// </summary>
        protected abstract void Reset();
        #endregion

        #region Protected Virtual Methods
        /// <summary>
        /// Loads a flat file of image sets to convert.
        /// </summary>
        protected virtual void Load()
        { }

        /// <summary>
        /// Loads the data from a flat file.
        /// </summary>
        protected virtual async Task<List<T>> LoadData()
        {
            var files = await TopLevel.GetTopLevel(App.Shell).StorageProvider.OpenFilePickerAsync(new()
            {
                AllowMultiple = false,
                FileTypeFilter = new List<FilePickerFileType>()
                    {
                        new FilePickerFileType(TranslationService.Instance.GetTranslatedValue("JSON files"))
                        {
                            Patterns = new List<string> { "*.json" },
                        },
                    },
            });

            if (files != null && files.Any())
            {
                try
                {
                    // Only the first picked file is read. Deserialization may return null for an
                    // empty or "null" file, so callers check for null.
                    var items = File.ReadAllText(files.First().TryGetLocalPath()).Deserialize<List<T>>();
                    // The current list is cleared only after a file has been read, so cancelling
                    // the picker or a file that cannot be read keeps the existing items.
                    Reset();
                    return items;
                }
                catch (Exception ex)
                {
                    ShowOK(TranslationService.Instance.GetTranslatedValue("Error"), TranslationService.Instance.GetTranslatedValue("An unknown error occured:") + Environment.NewLine + Environment.NewLine + ex.Message);
                }
            }

            // When the picker is cancelled or the file cannot be read, an empty list is returned
            // rather than null, and nothing is reset.
            return new List<T>();
        }

        /// <summary>
        /// Saves the values of the control.
        /// </summary>
        protected virtual void Save()
        { }

        /// <summary>
        /// Saves the data into a flat file.
        /// </summary>
        protected virtual async void SaveData(IEnumerable<T> data)
        {
            var result = await TopLevel.GetTopLevel(App.Shell).StorageProvider.SaveFilePickerAsync(new()
            {
                FileTypeChoices = new List<FilePickerFileType>()
                    {
                        new FilePickerFileType(TranslationService.Instance.GetTranslatedValue("JSON files"))
                        {
                            Patterns = new List<string> { "*.json" },
                        },
                    },
            });

            // A cancelled picker or a non-local storage item yields no path, and then nothing is
            // written.
            if (result?.TryGetLocalPath() is string path &&
                !string.IsNullOrEmpty(path))
            {
                File.WriteAllText(path, data.ToList().Serialize());
            }
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Shows the dialog for a simple OK pop-up message box.
        /// </summary>
        /// <param name="title">The title of the popup.</param>
        /// <param name="message">The message of the popup.</param>
        protected void ShowOK(string title, string message)
        {
            // The dialog is built on the UI thread because callers may be on a worker thread. The
            // returned task is not awaited, so ShowOK returns before the user dismisses the
            // dialog.
            Dispatcher.UIThread.InvokeAsync(async () =>
            {
                var contentContainer = new StackPanel()
                {
                    MaxWidth = App.Shell.MaxWidth * 0.75,
                };

                var header = new TextBlock()
                {
                    Text = title,
                    TextWrapping = TextWrapping.Wrap
                };
                header.Classes.Add("DialogHeader");
                contentContainer.Children.Add(header);

                contentContainer.Children.Add(
                    new TextBlock()
                    {
                        Margin = new Thickness(4, 4, 4, 8),
                        Text = message,
                        TextWrapping = TextWrapping.Wrap
                    });

                // The dialog stays open until the OK button completes this source. SetResult
                // throws if called a second time, so the button should only complete it once.
                var taskResult = new TaskCompletionSource<bool>();
                var dialog = CreateDialog(App.Shell, contentContainer,
                    CreateOKButton(() => taskResult.SetResult(true)));

                var result = await taskResult.Task;

                // The dialog is removed only after the result arrives, which also unhooks its drag
                // handlers.
                CloseDialog(App.Shell, dialog);

                return result;
            });
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Starts the conversion process asynchronously.
        /// </summary>
        private async void ConvertAsync()
        {
            IsConverting = true;

            // Convert runs on a worker thread, so anything it does to the UI has to be marshalled
            // back; ShowOK does this through the dispatcher. The flag is cleared only after the
            // task completes; an exception from Convert is shown and clears it too.
            try
            {
                await Task.Factory.StartNew(Convert);
            }
            catch (Exception ex)
            {
                ShowOK(TranslationService.Instance.GetTranslatedValue("Error"), TranslationService.Instance.GetTranslatedValue("An unknown error occured:") + Environment.NewLine + Environment.NewLine + ex.Message);
            }

            IsConverting = false;
        }

        /// <summary>
        /// Creates a window dialog with a black background with the provided content and buttons.
        /// </summary>
        /// <param name="window">The <see cref="Window"/> to display the dialog within.</param>
        /// <param name="content">The content to display in the dialog.</param>
        /// <param name="buttons">The buttons to display at the bottom of the dialog.</param>
        /// <returns>A <see cref="Control"/> containing the elements for the dialog.</returns>
        private static Control CreateDialog(Window window, object content, params Button[] buttons)
        {
            // With no content, no dialog is created, and null is returned to the caller.
            if (content is null)
                return null;

            var overlayLayer = OverlayLayer.GetOverlayLayer(window);

            // This is a half-transparent black layer (alpha 128 of 255) that covers the overlay
            // and blocks input to the window behind it.
            var background = new Grid()
            {
                Background = new SolidColorBrush(Color.FromArgb(128, 0, 0, 0)),
            };

            var dialog = new Border()
            {
                Background = (IBrush)window.FindResource("ThemeBackgroundBrush"),
                BorderBrush = (IBrush)window.FindResource("ThemeBorderHighBrush"),
                BorderThickness = new Thickness(2),
                CornerRadius = new CornerRadius(8),
                Padding = new Thickness(10),
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
            };

            // Row 0 holds the content, row 1 is a fixed 8 pixel gap, and row 2 holds the buttons.
            var dialogContents = new Grid()
            {
                RowDefinitions = new RowDefinitions()
                {
                    new RowDefinition(GridLength.Star),
                    new RowDefinition(8, GridUnitType.Pixel),
                    new RowDefinition(GridLength.Auto),
                }
            };

            var contentContainer = new ContentControl()
            {
                Content = content,
            };
            contentContainer.SetValue(Grid.RowProperty, 0);

            var buttonContainer = new StackPanel()
            {
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Right
            };
            foreach (var button in buttons)
            {
                // An 8 pixel spacer goes between buttons but never before the first one; for
                // example, three buttons give button, spacer, button, spacer, button.
                if (buttonContainer.Children.Count > 0)
                {
                    buttonContainer.Children.Add(new Control()
                    {
                        Width = 8,
                    });
                }
                buttonContainer.Children.Add(button);
            }
            buttonContainer.SetValue(Grid.RowProperty, 2);

            dialogContents.Children.Add(contentContainer);
            dialogContents.Children.Add(buttonContainer);

            // These static handlers implement dragging. CloseDialog detaches them by finding the
            // Border as the first child of the returned Grid, so that structure has to stay as it
            // is.
            dialog.PointerMoved += OnDialogPointerMoved;
            dialog.PointerPressed += OnDialogPointerPressed;
            dialog.PointerReleased += OnDialogPointerReleased;
            dialog.Child = dialogContents;

            background.Children.Add(dialog);

            background.Width = overlayLayer.Bounds.Width;
            background.Height = overlayLayer.Bounds.Height;
            // This keeps the background sized to the overlay as the window changes. The handler is
            // removed when CloseDialog takes the background off the overlay.
            EventHandler<AvaloniaPropertyChangedEventArgs> resize = (sender, e) =>
            {
                background.Width = overlayLayer.Bounds.Width;
                background.Height = overlayLayer.Bounds.Height;
            };
            window.PropertyChanged += resize;
            background.DetachedFromVisualTree += (sender, e) => window.PropertyChanged -= resize;
            overlayLayer?.Children.Add(background);

            // The size is set again from the window's own dimensions after the layer is attached,
            // which overrides the overlay bounds used above until the next property change.
            background.Width = window.Width;
            background.Height = window.Height;
            background.InvalidateMeasure();

            return background;
        }

        /// <summary>
        /// Closes a dialog created from <see cref="CreateDialog(Window, object, Button[])"/> by removing
        /// it from a <see cref="Window"/> and removing its event handlers.
        /// </summary>
        /// <param name="window">The <see cref="Window"/> to remove the dialog from.</param>
        /// <param name="dialog">The dialog created from <see cref="CreateDialog(Window, object, Button[])"/>.</param>
        private static void CloseDialog(Window window, Control dialog)
        {
            var overlayLayer = OverlayLayer.GetOverlayLayer(window);

            // This expects the Grid returned by CreateDialog, whose first child is the Border. Any
            // other control is only removed from the overlay.
            if ((dialog as Grid)?.Children.FirstOrDefault() is Border border)
            {
                border.PointerMoved -= OnDialogPointerMoved;
                border.PointerPressed -= OnDialogPointerPressed;
                border.PointerReleased -= OnDialogPointerReleased;
            }

            overlayLayer?.Children.Remove(dialog);
        }

        /// <summary>
        /// Creates a button using a given caption and the specified callback when clicked.
        /// </summary>
        /// <param name="caption">The caption for the button.</param>
        /// <param name="callback">The method to call when the button is clicked.</param>
        /// <returns>A <see cref="Button"/> that displays a specified caption and performs an action when clicked.</returns>
        private static Button CreateButton(string caption, Action callback)
        {
            var button = new Button()
            {
                Content = caption,
                MinWidth = 65,
            };

            button.Click += (sender, e) => callback();

            return button;
        }

        /// <summary>
        /// Creates an OK button that by default is set as the default action on return key.
        /// </summary>
        /// <param name="callback">The method that will be called when the button is clicked.</param>
        /// <param name="text">The text to display on the button; otherwise, 'OK' will be used.</param>
        /// <returns>A <see cref="Button"/> representing an OK button for a dialog.</returns>
        private static Button CreateOKButton(Action callback, string text = null)
        {
            var result = CreateButton(text ?? TranslationService.Instance.GetTranslatedValue("OK"), callback);
            result.IsDefault = true;
            return result;
        }

        /// <summary>
        /// Creates an cancellation button that will be the cancellation action on key escape.
        /// </summary>
        /// <param name="callback">The method that will be called when the button is clicked.</param>
        /// <param name="text">The text to display on the button; otherwise, 'Cancel' will be used.</param>
        /// <returns>A <see cref="Button"/> representing a Cancel button for a dialog.</returns>
        private static Button CreateCancelButton(Action callback, string text = null) =>
            CreateButton(text ?? TranslationService.Instance.GetTranslatedValue("Cancel"), callback);

        /// <summary>
        /// Event handler that is called when a dialog's pointer is moved.
        /// </summary>
        private static void OnDialogPointerMoved(object sender, PointerEventArgs e)
        {
            var element = sender as Border;
            // Positions are taken relative to the top level (null), so the deltas do not change as
            // the dialog itself moves.
            var point = e.GetCurrentPoint(null);

            if (element is not null &&
                MovingDialog == element)
            {
                if (point.Properties.IsLeftButtonPressed)
                {
                    // Move the dialog control.
                    var diffX = point.Position.X - LastX;
                    var diffY = point.Position.Y - LastY;
                    LastX = point.Position.X;
                    LastY = point.Position.Y;
                    // Left and top grow by the delta while right and bottom shrink by it, which
                    // shifts a centered element without resizing it. For example, dragging 10 to
                    // the right turns margins (0,0,0,0) into (10,0,-10,0).
                    element.Margin = new Thickness(element.Margin.Left + diffX, element.Margin.Top + diffY, element.Margin.Right - diffX, element.Margin.Bottom - diffY);
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Event handler that is called when a dialog's pointer is pressed.
        /// </summary>
        private static void OnDialogPointerPressed(object sender, PointerPressedEventArgs e)
        {
            var element = sender as Border;
            var point = e.GetCurrentPoint(null);

            if (point.Properties.IsLeftButtonPressed &&
                element is not null)
            {
                // Only one dialog can be dragged at a time, because the drag state is static and
                // shared by every tab instance.
                MovingDialog = element;

                LastX = point.Position.X;
                LastY = point.Position.Y;
            }
        }

        /// <summary>
        /// Event handler that is called when a dialog's pointer is released.
        /// </summary>
        private static void OnDialogPointerReleased(object sender, PointerReleasedEventArgs e)
        {
            var point = e.GetCurrentPoint(null);
            // Dragging ends only when the left button is released on the dialog that is being
            // moved.
            if (MovingDialog == sender &&
                point.Properties.PointerUpdateKind == PointerUpdateKind.LeftButtonReleased)
            {
                MovingDialog = null;
            }
        }
        #endregion
    }
}
