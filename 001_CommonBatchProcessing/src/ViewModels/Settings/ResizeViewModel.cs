/*
 * Exposes one ResizeSettings object to the resize part of the batch settings view. The
 * parameterless constructor only fills the translated list of resize types. Every settings-backed
 * property reads through _settings, so Init(settings) must be called before any of them is read.
 * Choosing a resize type sets which of the width, height and multiply fields are visible, and
 * PreviewTextInputCommand keeps typed input to digits.
 */
using Common.BatchProcessing.DataModels;
using Common.Infrastructure.DataModels.Export.Enums;
using Common.Files.Export;
using Common.Localizer.Helpers;
using Common.MVVM;
using Prism.Commands;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using System.Windows.Input;

namespace Common.BatchProcessing.ViewModels.Settings
{
    public class ResizeViewModel : ObservableItem
    {
        private BatchProcessing.DataModels.ResizeSettings _settings;
        private bool _isWidthVisible;
        private bool _isHeightVisible;
        private bool _isMultiplyVisible;
        private ObservableCollection<KeyValuePair<ResizeTypes, string>> _resizeTypes;
        private DelegateCommand<TextCompositionEventArgs> _previewTextInputCommand;

        public ResizeViewModel()
        {
            Init();
        }

        public DelegateCommand<TextCompositionEventArgs> PreviewTextInputCommand
        {
            get { return _previewTextInputCommand ?? (_previewTextInputCommand = new DelegateCommand<TextCompositionEventArgs>(CheckInputIsNumeric)); }
        }

        public ObservableCollection<KeyValuePair<ResizeTypes, string>> Resizes
        {
            get { return _resizeTypes; }
            set
            {
                _resizeTypes = value;
                RaisePropertyChanged(() => Resizes);
            }
        }

        /// <summary>
        /// The setter raises the change and refreshes the visibility flags even when the value is
        /// unchanged, unlike Width and Height.
        /// </summary>
        public ResizeTypes SelectedResizeType
        {
            get { return _settings.ResizeType; }
            set
            {
                _settings.ResizeType = value;
                SetResize(_settings.ResizeType);
                RaisePropertyChanged(() => SelectedResizeType);
            }
        }

        /// <summary>
        /// Writes straight into _settings and raises the change only when the value actually
        /// differs.
        /// </summary>
        public int Width
        {
            get { return _settings.Width; }
            set
            {
                if (_settings.Width != value)
                {
                    _settings.Width = value;
                    RaisePropertyChanged(() => Width);
                }
            }
        }

        public int Height
        {
            get { return _settings.Height; }
            set
            {
                if (_settings.Height != value)
                {
                    _settings.Height = value;
                    RaisePropertyChanged(() => Height);
                }
            }
        }

        public bool IsSuppressEnlarge
        {
            get { return _settings.IsSuppressEnlarge; }
            set
            {
                if (_settings.IsSuppressEnlarge != value)
                {
                    _settings.IsSuppressEnlarge = value;
                    RaisePropertyChanged(() => IsSuppressEnlarge);
                }
            }
        }

        public bool IsMultiplyVisible
        {
            get
            {
                return _isMultiplyVisible;
            }
            set
            {
                if (_isMultiplyVisible != value)
                {
                    _isMultiplyVisible = value;
                    RaisePropertyChanged(() => IsMultiplyVisible);
                }
            }
        }

        public bool IsWidthVisible
        {
            get
            {
                return _isWidthVisible;
            }
            set
            {
                if (_isWidthVisible != value)
                {
                    _isWidthVisible = value;
                    RaisePropertyChanged(() => IsWidthVisible);
                }
            }
        }

        public bool IsHeightVisible
        {
            get
            {
                return _isHeightVisible;
            }
            set
            {
                if (_isHeightVisible != value)
                {
                    _isHeightVisible = value;
                    RaisePropertyChanged(() => IsHeightVisible);
                }
            }
        }

        /// <summary>
        /// The text is translated again on each read.
        /// </summary>
        public string DoNotEnlarge
        {
            get { return TranslatorExtension.Translate("Don't Enlarge"); }
        }

        /// <summary>
        /// Switches the view model to another settings object. The change notifications make bound
        /// controls reread every settings-backed value, and returning this allows chaining at the
        /// call site.
        /// </summary>
        public ResizeViewModel Init(ResizeSettings settings)
        {
            _settings = settings;
            SetResize(_settings.ResizeType);

            RaisePropertyChanged(() => SelectedResizeType);

            RaisePropertyChanged(() => Width);
            RaisePropertyChanged(() => Height);
            RaisePropertyChanged(() => IsSuppressEnlarge);
            return this;
        }

        /// <summary>
        /// KeyValuePair cannot be modified, so each entry is replaced with a copy whose display
        /// text is translated. Assigning through the indexer raises a replace notification for that
        /// item.
        /// </summary>
        private void Init()
        {
            Resizes = DataModelsToObservables.GetResizeTypes();
            for (int i = 0; i < Resizes.Count; i++)
            {
                var pair = Resizes[i];
                Resizes[i] = new KeyValuePair<ResizeTypes, string>(pair.Key, TranslatorExtension.Translate(pair.Value));
            }
        }

        /// <summary>
        /// A type without a case leaves the visibility flags as they were.
        /// </summary>
        private void SetResize(ResizeTypes resizeType)
        {
            switch (resizeType)
            {

                case ResizeTypes.ActualSize:
                    SetActualSize();
                    break;
                case ResizeTypes.LongEdge:
                    SetLongEdge();
                    break;
                case ResizeTypes.ShortEdge:
                    SetShortEdge();
                    break;
                case ResizeTypes.Dimensions:
                    SetDimensions();
                    break;
            }
        }

        /// <summary>
        /// ActualSize needs no dimensions, so all three fields are hidden.
        /// </summary>
        private void SetActualSize()
        {
            IsMultiplyVisible = false;
            IsWidthVisible = false;
            IsHeightVisible = false;
        }

        /// <summary>
        /// LongEdge shows only the width field, so only Width is entered. SetShortEdge does exactly
        /// the same.
        /// </summary>
        private void SetLongEdge()
        {
            IsWidthVisible = true;
            IsMultiplyVisible = false;
            IsHeightVisible = false;
        }

        private void SetShortEdge()
        {
            IsWidthVisible = true;
            IsMultiplyVisible = false;
            IsHeightVisible = false;
        }

        /// <summary>
        /// Dimensions shows both the width and height fields, plus the multiply field.
        /// </summary>
        private void SetDimensions()
        {
            IsMultiplyVisible = true;
            IsWidthVisible = true;
            IsHeightVisible = true;
        }

        /// <summary>
        /// Setting Handled to true stops WPF from accepting the typed text, so input with any
        /// character outside 0-9 is dropped. "7" passes, while "-" or "." is rejected, so negative
        /// and fractional values cannot be typed.
        /// </summary>
        private void CheckInputIsNumeric(TextCompositionEventArgs args)
        {
            Regex reg = new Regex("[^0-9]");
            args.Handled = reg.IsMatch(args.Text);
        }
    }
}
