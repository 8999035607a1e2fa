/*
 * Backs a save-changes prompt. One constructor puts a file name into a translated question; the
 * other shows a fixed translated cancel-confirmation and takes the plugin flag. Both load the app
 * icon and wrap the success callback in a FileSaveDialogModel. All three button commands forward
 * their Window parameter to that model's Cancel, DontSave or Save. IsPlugin switches the button
 * captions between Yes/No and Don't Save/Cancel, and fixes the first button's width.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using Common.Core.Containers;
using Common.Localizer.Helpers;
using Common.MVVM;
using Luminar.UI.Dialogs;
using Prism.Commands;

namespace Luminar.UI.ViewModels.Dialogs
{
    public class FileSaveDialogViewModel 
    {
        private DelegateCommand<Window> _cancelCommand;
        private DelegateCommand<Window> _dontSaveCommad;
        private DelegateCommand<Window> _saveCommand;
        private readonly BitmapImage _logo;
        private readonly string _message;
        private readonly FileSaveDialogModel _model;
        public Action ExportComplete;

        public bool IsPlugin { get; set; }

        /// <summary>
        /// IsPlugin stays false here unless a caller sets it afterwards, so the captions default to
        /// Don't Save and Cancel.
        /// </summary>
        public FileSaveDialogViewModel(string filename, Action success)
        {
            _logo = GetLogo();
            var messageTemplate = "Do you want to save the changes made to the document {0}?".Translate();
            _message = string.Format(messageTemplate, filename);
            _model = new FileSaveDialogModel(success);
        }

        public FileSaveDialogViewModel(Action success, bool isPlugin)
        {
            IsPlugin = isPlugin;
            _logo = GetLogo();
            _message = "Are you sure to Cancel your changes?".Translate();
            _model = new FileSaveDialogModel(success);
        }

        /// <summary>
        /// Any failure while loading the icon yields null, so the dialog still opens, just without
        /// a logo.
        /// </summary>
        private BitmapImage GetLogo()
        {
            try
            {
                var image = new BitmapImage();
                image.BeginInit();
                image.UriSource = Common.Core.Containers.AppStorages.AppSettings.AppIconUri;
                image.EndInit();
                return image;
            }
            catch (Exception )
            {

                return null;
            }
          
        }

        public BitmapImage Logo => _logo;

        public string Message => _message;

        public string DontSaveButtonTitle
            => IsPlugin ? "Yes".Translate() : "Don't Save".Translate();

        public string CancelButtonTitle
            => IsPlugin ? "No".Translate() : "Cancel".Translate();

        /// <summary>
        /// NaN lets WPF size the button to its content; the plugin layout pins it at 100.
        /// </summary>
        public double DontSaveButtonWidth
            => IsPlugin ? 100 : double.NaN;

        /// <summary>
        /// Each command is built on first access and reused after that, so every binding gets the
        /// same instance.
        /// </summary>
        public DelegateCommand<Window> CancelCommand
            => _cancelCommand ?? (_cancelCommand = new DelegateCommand<Window>(_model.Cancel));

        public DelegateCommand<Window> DontSaveCommand
            => _dontSaveCommad ?? (_dontSaveCommad = new DelegateCommand<Window>(_model.DontSave));

        public DelegateCommand<Window> SaveCommand
            => _saveCommand ?? (_saveCommand = new DelegateCommand<Window>(_model.Save));
    }
}
