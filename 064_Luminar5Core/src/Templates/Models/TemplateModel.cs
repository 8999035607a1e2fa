/*
 * Wraps a preset item as a template entry, forwarding amount, selection, favorite and preview
 * calls to the preset. Selection, favorite and deletion changes are also reported to a shared
 * reporter. The shown name is translated using the template directory's localizations, and the raw
 * preset name is kept as the analytics name. Deletion removes the directory on disk and then
 * disposes the model. After that the preset reference is null, so forwarding members cannot be
 * called afterwards.
 */
using Common.Core.Interfaces.Filters;
using Common.Core.IO;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Images;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Interfaces.Models;
using Common.Infrastructure.Logics.Loggers;
using Common.PresetsList.Models.Interfaces;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Abstractions;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Core.Enums;
using Common.Core.Helpers;
using Luminar5.Core.Templates.Dialogs;
using Luminar5.Core.Templates.Factories;
using Luminar5.Core.Templates.Translator;

namespace Luminar5.Core.Templates.Models
{
	[DebuggerDisplay("{Name} ({TemplateType.ToString()})")]
	internal class TemplateModel : ITemplateModel
	{
		public event Action<bool> SelectionChanged;
		public event Action<int> AmountChanged;
		public event Action<bool> IsFavoriteChanged;
		public event Action<bool> Edited;
		public event Action<string> NameChanged;
		
		public TemplateType TemplateType { get; }

		public int Order { get; }

		public string Name { get; private set; }
		
		public string AnalyticsName { get; private set; }
		
		public DateTime CreationDate { get; }

		public LazyImageControl LazyImage { get; private set; }

		/// <summary>
		/// The setter acts only on a real change, so the event and the reporter fire once per
		/// transition, and setting the same value does nothing.
		/// </summary>
		public bool IsSelected
		{
			get => _presetItemModel.IsSelected;
			set
			{
				if (_presetItemModel.IsSelected != value)
				{
					_presetItemModel.IsSelected = value;
					SelectionChanged?.Invoke(value);
					_templateReporter.RaiseSelectionChanged(this);
				}
			}
		}

		public IReadOnlyCollection<string> Tags { get; }
		public bool IsFavorite => _presetItemModel.IsFavorite;

		/// <summary>
		/// The preset receives the value by ref and may alter it, and the events carry whatever
		/// value it leaves. Both events fire even when the favorite state did not change.
		/// </summary>
		public void SetFavorite(bool isFavorite)
		{
			if (IsFavorite != isFavorite)
			{
				_presetItemModel.UpdateFavorite(ref isFavorite);
			}
			IsFavoriteChanged?.Invoke(isFavorite);
			_templateReporter.RaiseIsFavoriteChanged(this);
		}

		/// <summary>
		/// Exposes the preset's Uuid upper-cased, so "ab12" becomes "AB12".
		/// </summary>
		string ITemplateModel.Guid => _presetItemModel.Uuid.ToUpperInvariant();
		IDirectoryInfo ITemplateModel.Directory => _directory;

		public bool GetIs(TemplateType templateType)
		{
			return this.TemplateType == templateType;
		}
		
		public Task<bool> GetIsChangedAsync()
		{
			return _presetItemModel.GetIsChangedAsync();
		}
		
		public TemplateModel(IPresetItemModel presetItemModel, LazyImageControl image, IAdjustmentsResetter adjustmentsResetter,
			ITemplateReporter templateReporter, IDirectoryInfo directory, ITemplateDialog templateDialog, 
			int order, TemplateType templateType, IRightPanelNavigationModel rightPanelNavigationModel, ITemplateTranslator templateTranslator)
		{
			_presetItemModel = presetItemModel;
			_presetItemModel.AmountChanged += OnAmountChanged;
			_adjustmentsResetter = adjustmentsResetter;
			// Tags always starts as an empty list and is never filled here.
			Tags = Enumerable.Empty<string>().ToList();
			_templateReporter = templateReporter;
			_templateTranslator = templateTranslator;
			_rightPanelNavigationModel = rightPanelNavigationModel;
			_directory = directory;
			// UpdateName reads _directory and the translator, so it must stay after those
			// assignments.
			UpdateName();
			LazyImage = image;
			// Read once from the directory at construction and not refreshed later.
			CreationDate = directory.CreationTimeUtc;
			Order = order;
			_templateDialog = templateDialog;
			TemplateType = templateType;
		}
		
		/// <summary>
		/// The model is marked selected before the preset is applied, and then keeps the apply
		/// result as its selection. If applying is cancelled, it stays selected. When it is already
		/// selected, it returns true without applying again.
		/// </summary>
		public async Task<bool> SelectAsync()
		{
			if (!IsSelected)
			{
				IsSelected = true;
				try
				{
					var isChanged = await _presetItemModel.ApplyToDocumentAsync().FreeContext();
					IsSelected = isChanged;
				}
				catch (OperationCanceledException)
				{
					//do nothing
				}
			}
			return IsSelected;
		}

		public void Edit()
		{
			_rightPanelNavigationModel.SetView(NavigationToViewRightPanelEnum.Adjust);
		}

		public bool IsEditing()
		{
			return _rightPanelNavigationModel.IsCurrentMode(NavigationToViewRightPanelEnum.Adjust);
		}

		public void DeleteWithDialog()
		{
			if (_templateDialog.DeleteDialog(Name))
			{
				if (!TryDelete())
				{
					_templateDialog.SomethingWentWrongDialog();
				}
			}
		}
		
		public void ShowInExplorer()
		{
			_directory.FullName.ShowInExplorer();
		}

		public async Task<IImage> GenerateLowResPreviewAsync(CancellationToken token)
		{
			return await _presetItemModel.GenerateLowResPreviewAsync(token).FreeContext();
		}

		public async Task<IImage> GenerateHighResPreviewAsync(CancellationToken token)
		{
			return await _presetItemModel.GenerateHighResPreviewAsync(token).FreeContext();
		}

		public void ExitLookPreviewMode()
		{
			_presetItemModel.StopShowSinglePreview();
		}

		/// <summary>
		/// Deselects first, then resets the adjustments of the selected image.
		/// </summary>
		public async Task ResetAsync()
		{
			IsSelected = false;
			await _adjustmentsResetter.ResetAdjustmentForSelectedImageAsync().KeepContext();
		}

		/// <summary>
		/// Restores the amount to DefaultAmount, which is 100.
		/// </summary>
		public async Task ResetAmountAsync()
		{
			await _presetItemModel.UpdateAmountAsync(DefaultAmount).KeepContext();
		}

		/// <summary>
		/// Returns false when the directory is missing or deletion throws, and a thrown error is
		/// logged. For purchased templates, the parent folder is removed once it has no subfolders
		/// left. The grandparent is then removed if none of its subfolders has a GUID name.
		/// Deletion is reported before Dispose, so listeners still see a live model.
		/// </summary>
		public bool TryDelete()
		{
			if (_directory.Exists)
			{
				try
				{
					_directory.Delete(true);
					if (TemplateType == TemplateType.Purchased)
					{
						var archiveGroupDir = _directory.Parent;
						if (archiveGroupDir.GetDirectories().Length == 0)
						{
							archiveGroupDir.Delete(true);
							var archiveDir = archiveGroupDir.Parent;
							var dirs = archiveDir.GetDirectories();
							if (!dirs.Any(x => x.Name.IsGuid()))
							{
								archiveDir.Delete(true);
							}
						}
					}
				}
				catch (Exception ex)
				{
					Log.Error(ex);
					return false;
				}
				_templateReporter.RaiseDeleted(this);

				Dispose();
				return true;
			}

			return false;
		}

		void ITemplateModel.UpdateFiltersGroup(IFiltersGroupDTO filtersGroupDTO)
		{
			_presetItemModel.UpdateFiltersGroup(filtersGroupDTO);
		}

		private void UpdateName()
		{
			AnalyticsName = _presetItemModel.Name;
			// Localizations are looked up in a "localizations" folder inside the template
			// directory, joined with a Windows backslash.
			var localizationPath = $@"{_directory.FullName}\localizations";
			Name = _templateTranslator.Translate(_presetItemModel.Name, localizationPath);
		}

		void ITemplateModel.SetImage(LazyImageControl lazyImage)
		{
			LazyImage = lazyImage;
		}

		/// <summary>
		/// Raises Edited with the preset's current changed state.
		/// </summary>
		async Task ITemplateModel.UpdateIsChangedAsync()
		{
			var isChanged = await GetIsChangedAsync().FreeContext();
			Edited?.Invoke(isChanged);
		}

		public Task UpdateAmountAsync(int amount)
		{
			return _presetItemModel.UpdateAmountAsync(amount);
		}
		
		public Task UpdatePreviewAmountAsync(int amount)
		{
			return _presetItemModel.UpdatePreviewAmountAsync(amount);
		}
		
		public Task UpdateLayerAmountAsync(int amount)
		{
			return _presetItemModel.UpdateLayerAmountAsync(amount);
		}

		public Task<int> GetCurrentLayerAmountAsync()
		{
			return _presetItemModel.GetCurrentLayerAmountAsync();
		}

		/// <summary>
		/// Saves under the template's own directory. On success the names are recomputed and
		/// NameChanged receives the translated name, not the raw one.
		/// </summary>
		bool ITemplateModel.SaveWithNewName(string newName)
		{
			var directory = ((ITemplateModel)this).Directory.FullName; 
			if (_presetItemModel.SaveWithNewName(newName, directory))
			{
				UpdateName();
				NameChanged?.Invoke(Name);
				return true;
			}
			return false;
		}

		private void OnAmountChanged(int amount)
		{
			AmountChanged?.Invoke(amount);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// The _disposed flag makes repeated calls do nothing. Only the disposing path clears the
		/// selection and amount events and disposes the preset, while the finalizer path just sets
		/// the flag.
		/// </summary>
		private void Dispose(bool disposing)
		{
			if (_disposed)
			{
				return;
			}

			if (disposing)
			{
				SelectionChanged = null;
				AmountChanged = null;
				
				_presetItemModel.Dispose();
				_presetItemModel = null;
				LazyImage = null;
			}

			_disposed = true;
		}
		
		~TemplateModel()
		{
			Dispose(false);
		}

		private const int DefaultAmount = 100;
		private IPresetItemModel _presetItemModel;
		private readonly IAdjustmentsResetter _adjustmentsResetter;
		private readonly ITemplateReporter _templateReporter;
		private readonly ITemplateTranslator _templateTranslator;
		private readonly IDirectoryInfo _directory;
		private readonly ITemplateDialog _templateDialog;
		private bool _disposed;
		private readonly IRightPanelNavigationModel _rightPanelNavigationModel;
	}
}
