/*
 * Sits between the preset list view models and the preset services. It tracks the open image
 * document through event-aggregator notifications and re-raises those notifications as its own
 * events. It also applies, saves, renames, copies and deletes presets and preset groups. Selecting
 * a group builds item models and hands all of them one shared document through
 * ChangeDocumentAsync, so their previews render against it. The shared state is _document and
 * _idGroupSelected, and most operations do nothing while no document is loaded. Preset packs come
 * either from a startup application property or from an open-file dialog.
 */
using Unity;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using Common.Core.DataModels;
using Common.Core.DataModels.Parameters;
using Common.Core.DataModels.Processing;
using Common.Core.Enums;
using Common.Core.Events.DocumentEvents;
using Common.Core.Events.HistoryEvents;
using Common.Core.Files;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Core.Services.Filters;
using Common.Files;
using Common.Files.Helpers;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events;
using Common.Infrastructure.Events.PanelsVisibility;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Mediators;
using Common.Localizer.Helpers;
using Common.Settings;
using Common.Core.Containers;
using Common.PresetsList.ViewModels;
using ApplicationEnvironment = Common.Infrastructure.ApplicationEnvironment;
using System.IO;

namespace Common.PresetsList.Models
{
	public class PresetsListModel
	{
		private readonly IPresetsService _presetsService;
		private readonly IPresetsManager _presetsManager;
		private readonly ILayersManager _layersManager;
		private readonly ProcessingSettings _processingSettings;
		/// <summary>
		/// Fallback group id, chosen by application variant. It is used when a requested group does
		/// not exist or when the selected group is deleted.
		/// </summary>
		private readonly int _initGroup = ApplicationHelper.Instance.IsAurora ? 8 : 5;
		/// <summary>
		/// Id of the group whose item models were last built. It stays 0 until a group loads, and
		/// while it is 0 or less the saved last-selected id is reported instead.
		/// </summary>
		private int _idGroupSelected;
		/// <summary>
		/// Set on NewDocumentCreated and cleared on DocumentUnloaded; null means no document is
		/// open.
		/// </summary>
		private IImageDocument _document;
		private OpenFileDialog _openFileDialog;

		/// <summary>
		/// Remembers the last visibility so previews are requested only when the panel changes to
		/// visible.
		/// </summary>
		private bool _isPresetsPanelVisible;

		public event Action RequestPreviewUpdate;

		public event Action PresetAdded;
		public event Action<bool> HistoryStepChanged;
		public event Action<IImageDocument> DocumentUnloaded;
		public event Action<IImageDocument> DocumentLoaded;
		public event Action<ILayer> CurrentLayerCanged;
		public event Action<ILayer> FiltersInLayerCanged;
		public event Action<FiltersAmountChangedParameters> FiltersAmountChanged;
		public event Action<(int idSelectedGroup, IEnumerable<GroupPreset> groupPresets, string filePath)> GroupPresetChanged;


		/// <summary>
		/// Every dependency must be non-null. Init then subscribes to events and may load a startup
		/// preset pack at once.
		/// </summary>
		internal PresetsListModel(IPresetsService presetsService, IPresetsManager presetsManager, ILayersManager layersManager, ProcessingSettings processingSettings)
		{
			_presetsService = presetsService ?? throw new ArgumentNullException(nameof(presetsService));
			_presetsManager = presetsManager ?? throw new ArgumentNullException(nameof(presetsManager));
			_layersManager = layersManager ?? throw new ArgumentNullException(nameof(layersManager));
			_processingSettings = processingSettings ?? throw new ArgumentNullException(nameof(processingSettings));

			Init();
		}

		/// <summary>
		/// Prefers the group of the preset applied to the current layer. It falls back to
		/// GetSelectedPresetGroup when there is no layer or the preset lookup returns null.
		/// </summary>
		internal int GetSelectedPresetGroupFromDocument()
		{
			var layer = _document?.CurrentLayer;
			if (layer != null)
			{
				return _presetsService.GetPreset(layer.FiltersGroup.Uuid)?.IdGroup ?? GetSelectedPresetGroup();
			}
			return GetSelectedPresetGroup();
		}

		internal int GetSelectedPresetGroup()
		{
			if (_idGroupSelected <= 0)
			{
				return CommonSettings.Instance.GetLastSelectedGroupPresetId();
			}

			return _idGroupSelected;
		}

		/// <summary>
		/// Returns null when the resolved group is already selected, so callers must read null as
		/// "no change", not as an empty group. Example: asking for unknown id 42 switches to
		/// _initGroup, and if that group is already selected, null comes back.
		/// </summary>
		internal async Task<IEnumerable<PresetItemModel>> CreateOrUpdateGroupPresetAsync(int idGroup)
		{
			IEnumerable<PresetItemModel> result = null;

			// если попытались выбрать несуществующую группа пресетов, выбираем дефолтную
			if (!_presetsService.GetGroups().Any(g => g.Id == idGroup))
			{
				idGroup = _initGroup;
			}

			if (idGroup != _idGroupSelected)
			{
				// Materialized once so the same model instances receive the document and are
				// returned. _idGroupSelected is updated only after ChangeDocumentAsync finishes.
				result = _presetsService.GetGroupPreset(idGroup).Select(dto => new PresetItemModel(_presetsService, dto)).ToList();

				if (result != null)
				{
					await ChangeDocumentAsync(result);
					this._idGroupSelected = idGroup;
				}
			}

			return result;
		}

		/// <summary>
		/// Previews the amount on the current layer without committing it. It is skipped when there
		/// is no document or layer, or when the document's token is cancelled.
		/// </summary>
		internal void PreviewUpdateAmount(PresetItemModel itemModel)
		{
			if (_document?.LayersService != null && _document?.CurrentLayer != null && !_document.CancellationToken.IsCancellationRequested)
			{
				_document.LayersService.PreviewUpdateFiltersAmount(_document, _document.CurrentLayer, itemModel.DTO.Amount);
			}
		}

		/// <summary>
		/// Commits the amount, then records per-preset overrides on the layer, keyed by preset
		/// uuid. Below 1.0 the value replaces any earlier entry, exactly 1.0 removes the entry, and
		/// above 1.0 the map is untouched.
		/// </summary>
		internal void UpdatePresetAmount(PresetItemModel itemModel)
		{
			if (_document?.LayersService != null && _document?.CurrentLayer != null
			                                     && !_document.CancellationToken.IsCancellationRequested)
			{
				_document.LayersService.SetCurrentFiltersAmount(_document, itemModel.DTO.Amount, _document.CancellationToken);

				var layer = _document.CurrentLayer;
				if (itemModel.DTO.Amount < 1.0)
				{
					if (layer.LayerPresetAmounts.ContainsKey(itemModel.DTO.Uuid))
					{
						layer.LayerPresetAmounts.Remove(itemModel.DTO.Uuid);
					}
					layer.LayerPresetAmounts.Add(itemModel.DTO.Uuid, itemModel.DTO.Amount);
				}
				else if (itemModel.DTO.Amount == 1.0)
				{
					if (layer.LayerPresetAmounts.ContainsKey(itemModel.DTO.Uuid))
					{
						layer.LayerPresetAmounts.Remove(itemModel.DTO.Uuid);
					}
				}
			}
		}

		/// <summary>
		/// Returns a percentage. It uses the stored override for the applied preset if there is
		/// one, else the layer's FiltersAmount, else 1.0 when there is no layer. The cast
		/// truncates: 0.75 gives 75 and 0.999 gives 99.
		/// </summary>
		internal int GetPresetAmountForLayer()
		{
			var result = 1.0;
			var layer = _document?.CurrentLayer;
			if (layer != null)
			{
				if (layer.LayerPresetAmounts.ContainsKey(layer.FiltersGroup.Uuid))
				{
					result = layer.LayerPresetAmounts[layer.FiltersGroup.Uuid];
				}
				else 
				{
					result = layer.FiltersAmount;
				}
			}
			return (int)(result * 100);
		}

		#region PresetSelected

		/// <summary>
		/// In the crop module nothing is applied. The histogram and adjustment-masks modules stay
		/// put, and any other module navigates to histogram first. The preset is applied only when
		/// it differs from the current layer's preset; otherwise a completed false task is
		/// returned.
		/// </summary>
		internal Task PresetSelectedAsync(PresetItemModel selectedItem)
		{
			Task<bool> result = Task.FromResult(false);

			var module = NavigationManager.Instance.GetCurrentModule();
			if (module != NavigationToViewEnum.EditorCrop)
			{
				switch (module)
				{
					case NavigationToViewEnum.EditorHistogram:
					case NavigationToViewEnum.EditorAdjustmentMasks:
						break;
					default:
						NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.EditorHistogram);
						break;
				}

				// Only an OperationCanceledException thrown while starting the work is caught
				// here. Faults or cancellation inside the returned task reach the caller through
				// the task.
				try
				{
					if (selectedItem != null && _document != null && !_document.CancellationToken.IsCancellationRequested
					     && !selectedItem.DTO.Uuid.Equals(_document?.CurrentLayer?.FiltersGroup?.Uuid))
					{
						result = SetSelectedPresetAsync(_document, _presetsService, _layersManager, selectedItem);
					}
				}
				catch (OperationCanceledException) { }
			}

			return result;
		}

		#endregion PresetSelected

		/// <summary>
		/// Stops running preview updates, then gives every model the first model's document. When
		/// the preset manager says base layers must be preserved, a clone of the open document is
		/// used instead. Cancellation during cloning is swallowed and leaves the models' documents
		/// unchanged.
		/// </summary>
		internal async Task ChangeDocumentAsync(IEnumerable<PresetItemModel> presetModels)
		{
			try
			{
				_presetsService.StopUpdatePresetPreview();
				if (presetModels.Any())
				{
					var copyDocument = presetModels.First().GetDocument();

					// если пресет накладывается на существующие базовые слои,
					// то необходимо создать клон документа и обновлять его, так как
					// базовые слои не изменяются при наложении
					if (_document != null && _presetsManager.GetNeedCloneDocument(_document, copyDocument))
					{
						copyDocument = await _presetsManager.CloneDocumentAsync(_document, _document.CancellationToken);
					}

					presetModels?.ToList().ForEach(m => m.UpdateDocument(copyDocument));
				}
			}
			catch (OperationCanceledException) { }
		}

		internal void UpdatePreviews(IEnumerable<PresetItemModel> presetModels)
		{
			UpdatePresetPreviews(_presetsService, presetModels.ToList());
		}

		#region Init

		/// <summary>
		/// All subscriptions deliver on the UI thread. The file dialog is created once and reused.
		/// A preset pack path passed at startup is loaded right away.
		/// </summary>
		private void Init()
		{
			var ev = EventContainer.EventInstance.EventAggregator;
			ev.GetEvent<NewDocumentCreated>().Subscribe(OnNewDocumentChanged, ThreadOption.UIThread);
			ev.GetEvent<CurrentLayerChanged>().Subscribe(OnCurrentLayerChanged, ThreadOption.UIThread);
			ev.GetEvent<FiltersAmountChanged>().Subscribe(OnFiltersAmountChanged, ThreadOption.UIThread);
			ev.GetEvent<FiltersInLayerChanged>().Subscribe(OnFiltersInLayerChanged, ThreadOption.UIThread);
			ev.GetEvent<LoadNewGroup>().Subscribe(OnLoadNewGroup, ThreadOption.UIThread);
			ev.GetEvent<DocumentUnloaded>().Subscribe(OnSelectedImageChanged, ThreadOption.UIThread);
			ev.GetEvent<PresetsPreviewUpdated>().Subscribe(OnPresetPreviewsUpdated, ThreadOption.UIThread);
			ev.GetEvent<DocumentContentChangedEvent>().Subscribe(OnDocumentContentChangedEvent, ThreadOption.UIThread);
			ev.GetEvent<UserChangedStep>().Subscribe(OnHistoryUserChangedStep, ThreadOption.UIThread);
			ev.GetEvent<PresetsPanelVisibilityChanged>().Subscribe(OnPresetsPanelVisibilityChanged, ThreadOption.UIThread);

			_openFileDialog = CreateLoadPresetPackDialog();


			if (System.Windows.Application.Current.Properties["PresetsFilePathArgName"] != null)
			{
				OnLoadNewGroup();
			}
		}

		private void OnPresetsPanelVisibilityChanged(bool isVisible)
		{
			if (_isPresetsPanelVisible != isVisible)
			{
				_isPresetsPanelVisible = isVisible;
				if (isVisible)
				{
					RequestPreviewUpdate?.Invoke();
				}
			}
		}

		private void OnNewDocumentChanged(IImageDocument document)
		{
			_document = document;
			_presetsService.StopUpdatePresetPreview();
			DocumentLoaded?.Invoke(document);
		}

		/// <summary>
		/// The guard keeps DocumentUnloaded from being raised when no document is loaded.
		/// </summary>
		private void OnSelectedImageChanged()
		{
			if (_document != null)
			{
				DocumentUnloaded?.Invoke(_document);
				_document = null;
				_presetsService.StopUpdatePresetPreview();
			}
		}

		/// <summary>
		/// The startup property is cleared after it is read, so later requests show the file dialog
		/// instead of reloading the same file.
		/// </summary>
		private void OnLoadNewGroup()
		{
			// на данный момент пути к файлам пресетов идут в аргументах запуска
			if (System.Windows.Application.Current.Properties["PresetsFilePathArgName"] != null)
			{
			    var filePath = System.Windows.Application.Current.Properties["PresetsFilePathArgName"].ToString();
			    System.Windows.Application.Current.Properties["PresetsFilePathArgName"] = null;
               
				AddNewGroup(filePath);
			}
			else
			{
				if (_openFileDialog.ShowDialog() == DialogResult.OK)
				{
					AddNewGroup(_openFileDialog.FileName);
				}
			}
		}

		/// <summary>
		/// An id of -1 from the add call means the group was not added, and then no event is
		/// raised. On success, listeners receive the new id, the full group list and the source
		/// path.
		/// </summary>
		public void AddNewGroup(string filePath)
		{
			var idGroup = _presetsService != null
				? _presetsService.AddNewGroup(filePath)
				: ApplicationEnvironment.IOContainer.Instance.Resolve<IPresetsStorage>().AddNewGroup(filePath);

			if (idGroup != -1)
			{
				RaiseGroupPresetChanged(idGroup, GetGroups(), filePath);
				PresetAdded?.Invoke();
			}
		}

		/// <summary>
		/// Returns false only when access is denied; any other exception propagates.
		/// </summary>
		internal bool CopyCustomPreset(IFiltersGroupDTO preset, string newPlacePath)
		{
		    try
		    {
		        _presetsService.CopyPreset(preset, newPlacePath);
		    }
		    catch (UnauthorizedAccessException)
		    {
		        return false;
		    }
		    return true;
		}

		public void DeleteCustomPreset(IFiltersGroupDTO preset)
		{
			_presetsService.DeletePreset(preset);
		}

		/// <summary>
		/// If the deleted group was the selected one, listeners are told to select the default
		/// group; otherwise the current selection is kept. _idGroupSelected itself is not changed
		/// here.
		/// </summary>
		public void DeleteCustomPresetsGroup(GroupPreset group)
		{
			_presetsService.DeleteGroup(group);
			RaiseGroupPresetChanged(group.Id == _idGroupSelected ? this._initGroup : _idGroupSelected, GetGroups(), string.Empty);
		}

		public string GetGroupDisplayName(string name)
		{
			return _presetsService.GetGroupDisplayName(name) ?? name;
		}

		private void OnHistoryUserChangedStep(bool canUpdate)
		{
			HistoryStepChanged?.Invoke(canUpdate);
		}

		private void OnFiltersInLayerChanged(ILayer layer)
		{
			FiltersInLayerCanged?.Invoke(layer);
		}

		private void OnFiltersAmountChanged(FiltersAmountChangedParameters parameters)
		{
			FiltersAmountChanged?.Invoke(parameters);
		}

		/// <summary>
		/// The preset is saved whenever a document is open. For groups other than 1 and 2, the save
		/// is only announced through PresetAdded and null is returned.
		/// </summary>
		internal async Task<PresetItemModel> CreatePresetAsync(string presetName, bool isSaveDcp)
		{
			if (_document != null)
			{
				var preset = _presetsService.SavePreset(_document, presetName, isSaveDcp);

				// если выбранная группа пресетов не "Мои пресеты" или "Избранное", то выйти из метода
				if (_idGroupSelected != 2 && _idGroupSelected != 1)
				{
					this.PresetAdded?.Invoke();
					return null;
				}

				// Always equals _idGroupSelected here, since only ids 1 and 2 reach this line.
				var presetSelectedGroupId = _idGroupSelected == 1 ? _idGroupSelected : 2;
				var model = new PresetItemModel(_presetsService, preset)
				{
					Position = _presetsService.GetPresetPositionInGroup(preset.Uuid, presetSelectedGroupId)
				};

				//этот клон документа будет использован для всех дальнейших пресетов
                var document = await _presetsManager.CloneDocumentAsync(_document, _document.CancellationToken);
				model.UpdateDocument(document);
                return model;
            }
            return null;
		}

		private void OnCurrentLayerChanged(ILayer layer)
		{
			CurrentLayerCanged?.Invoke(layer);
		}

		private void OnPresetPreviewsUpdated()
		{
			RequestPreviewUpdate?.Invoke();
		}

		private void OnDocumentContentChangedEvent()
		{
			RequestPreviewUpdate?.Invoke();
		}

		private void RaiseGroupPresetChanged(int selectedGroupId, IEnumerable<GroupPreset> groupPresets, string filePath)
		{
			GroupPresetChanged?.Invoke((selectedGroupId, groupPresets, filePath));
		}

		#endregion Init

		#region Public methods

		internal IEnumerable<GroupPreset> GetGroups()
		{
			return _presetsService.GetGroups();
		}

		/// <summary>
		/// The DTO is cloned on the calling thread. Then, on a thread-pool task, the clone is
		/// applied to the document together with a history step named after it. The task yields
		/// true whenever it completes.
		/// </summary>
		private static Task<bool> SetSelectedPresetAsync(IImageDocument document, IPresetsService presetsService, ILayersManager layersManager, PresetItemModel selectedItem)
		{
            var clonePreset = selectedItem.DTO.Clone();
			return Task.Run(() =>
			{
                var stepDescription = GetHistoryStepDescription(clonePreset);
                presetsService.SetPreset(document, layersManager, clonePreset, document.HistoryService, stepDescription);
                return true;
            });
		}

		internal void UpdateFavorite(IFiltersGroupDTO dto, bool isFavorite)
		{
			_presetsService.UpdatePresetFavorite(dto.Uuid, isFavorite);
		}

		internal void UpdatePreviewPreset(IEnumerable<PresetItemModel> presetsModelList)
		{
			_presetsService.StopUpdatePresetPreview();

			presetsModelList.ToList().ForEach(model =>
			{
				model.UpdatePreviewPreset();
			});
		}

		/// <summary>
		/// Launches an elevated copy of the app and then runs the close command. The close runs
		/// even if the launch fails or is declined, because Elevate ignores every exception.
		/// </summary>
		internal void RestartAppWithAdminRights()
		{
			Elevate();
			CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>().FilesCommands.Close.Execute();
		}

		/// <summary>
		/// Returns null when there is no current layer or its preset has been modified since it was
		/// applied.
		/// </summary>
		internal PresetItemViewModel GetPresetForCurrentLayer(IEnumerable<PresetItemViewModel> presetItems)
		{
			var layer = _document?.CurrentLayer;
			if (layer == null)
			{
				return null;
			}
			if (layer.IsPresetChanged)
			{
				return null;
			}

			return GetItemModelByDTO(presetItems, layer.FiltersGroup.Uuid);
		}

		public IPresetsService GetPresetService()
		{
			return _presetsService;
		}

		/// <summary>
		/// Unlike CreatePresetAsync, this always saves with isSaveDcp true and positions the model
		/// in the selected group, whatever its id.
		/// </summary>
		public async Task<PresetItemModel> UpdatePresetAsync(string name)
		{
			if (_document != null)
			{
				var preset = _presetsService.SavePreset(_document, name, true);
				
				var model = new PresetItemModel(_presetsService, preset)
				{
					Position = _presetsService.GetPresetPositionInGroup(preset.Uuid, this._idGroupSelected)
				};

				//этот клон документа будет использован для всех дальнейших пресетов
				var document = await _presetsManager.CloneDocumentAsync(_document, _document.CancellationToken);
				model.UpdateDocument(document);

				return model;
			}

			return null;
		}

		/// <summary>
		/// For a composite preset, the folder two levels above the file is moved. Example: file
		/// R\Old.ext\x\f gives currentPath R\Old.ext and newPath R\New.ext, and the stored path
		/// becomes R\New.ext\x\f. A plain preset file is moved within its own directory. The DTO is
		/// then renamed and refreshed from disk. Only UnauthorizedAccessException returns false;
		/// any other error propagates.
		/// </summary>
		public bool RenamePreset(PresetItemModel itemModel, string newName)
		{
            try
            {
                var extension = AppStorages.AppSettings.GetPresetExtension(true);

                if (itemModel.DTO.IsCompositePreset)
                {
                    var rootPath = Path.GetFullPath(Path.Combine(itemModel.DTO.PresetFilePath, @"..\..\.."));
                    var currentPath = Path.GetFullPath(Path.Combine(itemModel.DTO.PresetFilePath, @"..\.."));
                    var newPath = rootPath + @"\" + newName + extension;
                    // Renaming to the current name returns early, so no move is attempted.
                    if (Equals(currentPath, newPath))
                    {
                        return true;
                    }
                    Directory.Move(currentPath, newPath);
                    itemModel.DTO.PresetFilePath = itemModel.DTO.PresetFilePath.Replace(currentPath, newPath);
                }
                else
                {
                    var newPresetFilePath = Path.GetDirectoryName(itemModel.DTO.PresetFilePath) + @"\" + newName + extension;
                    File.Move(itemModel.DTO.PresetFilePath, newPresetFilePath);
                    itemModel.DTO.PresetFilePath = newPresetFilePath;
                }

                itemModel.DTO.Name = newName;
                var preset = _presetsService.UpdatePresetFromFile(itemModel.DTO.PresetFilePath, newName, _idGroupSelected);
                if (preset != null)
                {
                   itemModel.UpdateFiltersGroup(preset);
                }
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
            return true;
		}

		#endregion Public methods

		#region Private methods

		/// <summary>
		/// Adds an adjustment layer after the current one, so a following preset applies on top of
		/// it.
		/// </summary>
		internal void OverlayPreset()
		{
			if (_document?.LayersService != null && !_document.CancellationToken.IsCancellationRequested)
			{
				_document?.LayersService.AddAdjustmentLayerAfterCurrent(_document, _document.CancellationToken);
			}
		}

		private PresetItemViewModel GetItemModelByDTO(IEnumerable<PresetItemViewModel> presetModels, string uuid)
		{
			if (presetModels == null)
			{
				return null;
			}

			return presetModels.FirstOrDefault(item => item.Model.DTO.Uuid.Equals(uuid));

		}

		/// <summary>
		/// One supported pack extension, or none, gives the single-extension dialog. More than one
		/// gives a dialog with a combined filter.
		/// </summary>
		private OpenFileDialog CreateLoadPresetPackDialog()
		{
			if (_processingSettings.SupportedPresetPackExtentsions.Count <= 1)
			{
				return FileDialogHelper.CreateGroupPresetOpenFileDialog(_processingSettings.PresetGroupFileExtension);
			}

			var extensionFilter = FileDialogHelper.GetMultiExtensionsFilter(String.Empty, _processingSettings.SupportedPresetPackExtentsions);
			return FileDialogHelper.CreateMultiOpenFileDialog(extensionFilter);
		}

		/// <summary>
		/// The "runas" verb with shell execute asks Windows for elevation. Any exception, such as
		/// one raised when the user declines the prompt, is ignored.
		/// </summary>
		private static void Elevate()
		{
			var startInfo = new System.Diagnostics.ProcessStartInfo
			{
				UseShellExecute = true,
				WorkingDirectory = Environment.CurrentDirectory,
				FileName = Application.ExecutablePath,
				Verb = "runas"
			};
			try
			{
				System.Diagnostics.Process.Start(startInfo);
			}
			catch { }
		}

		/// <summary>
		/// Running preview generation is stopped before each model restarts its own. A null service
		/// or null list is tolerated.
		/// </summary>
		private static void UpdatePresetPreviews(IPresetsService presetsService, List<PresetItemModel> models)
		{
			presetsService?.StopUpdatePresetPreview();
			models?.ForEach(m => m.UpdatePreviewPreset());
		}

		#endregion Private methods


		#region static

        /// <summary>
        /// The template depends on the application variant, and the preset name fills {0}.
        /// </summary>
        private static string GetHistoryStepDescription(IFiltersGroupDTO preset)
        {
            var descriptionFormat = ApplicationHelper.Instance.IsAurora ? TranslatorExtension.Translate(@"Aurora HDR Look {0}: Activated") : TranslatorExtension.Translate(@"Luminar Look {0}: Activated");
            return String.Format(descriptionFormat, preset.Name);
        }

        #endregion
    }
}
