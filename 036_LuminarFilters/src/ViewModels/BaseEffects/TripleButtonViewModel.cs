/*
 * View model for a group of progress buttons bound to one effect parameter, where the parameter's
 * value is the index of the chosen button and index 0 is an empty placeholder. Selecting an index
 * marks that button in progress, disables the others and raises ParamRenderStarted before the
 * value is applied. UpdateSelectedButtonProgress then switches the progress state on and off as
 * rendering runs. Feedback on the selected button is shown at most once between StartExpand calls.
 * UpdateSelectedButton restores the selection from the model's current value after a reset.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Common.Core.DataModels.Layers;
using Common.Core.Interfaces.Instruments;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.ImageProcessing.Layers;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Loggers;
using Common.Infrastructure.Logics.Loggers;
using Common.Settings;
using Luminar.Filters.Models;
using Luminar.Filters.ViewModels.Buttons;

namespace Luminar.Filters.ViewModels.BaseEffects;

public class TripleButtonViewModel : BaseEffectViewModel
{
    private readonly EffectModel _model;
    private readonly LayerInfo _layerInfo;
    private bool _isShowed = true;
    private readonly IPerformanceLogger _performanceLogger;
    /// <summary>
    /// Stays null until a valid index is chosen, and ResetSelection clears it. The methods below
    /// use null-conditional calls on it for that reason.
    /// </summary>
    private ProgressButtonViewModel _selectedButton = null;
    private string? _header;
    private bool _isShowedFeedback = false;

    /// <summary>
    /// Модели кнопок для группы
    /// </summary>
    public ObservableCollection<ProgressButtonViewModel> Values { get; }

    /// <summary>
    /// True only when this instance's layer matches the default raw layer info.
    /// </summary>
    public override bool IsRaw => _layerInfo == DefaultLayerInfo.RawLayerInfo;

    /// <summary>
    /// Событие начала рендера
    /// </summary>
    public event Action? ParamRenderStarted;

    /// <summary>
    /// Указывает, является ли группа видимой.
    /// </summary>
    public bool IsShowed
    {
        get => _isShowed;
        set => SetProperty(ref _isShowed, value);
    }

    public string? Header
    {
        get => _header;
        set => SetProperty(ref _header, value);
    }

    public TripleButtonViewModel(EffectModel model,
                                 List<string>? values,
                                 LayerInfo layerInfo,
                                 IInstrumentCollapser instrumentCollapser,
                                 ICommonSettings commonSettings,
                                 IApplicationInfo applicationInfo)
    : base(model)
    {
        _model = model;
        _layerInfo = layerInfo;
        _performanceLogger = LoggersFactory.CreatePerformanceLogger();
        // One button is built per value, including the index-0 placeholder, so Values indices line
        // up with parameter values. A null list gives an empty group in which no index can be
        // selected.
        var source = values?.Select(x => new ProgressButtonViewModel(x, model.EffectName, instrumentCollapser, commonSettings, applicationInfo))
                   ?? Enumerable.Empty<ProgressButtonViewModel>();
        Values = new ObservableCollection<ProgressButtonViewModel>(source);
    }

    public override void SetIsVisible(bool isVisible)
    {
        IsShowed = isVisible;
    }

    /// <summary>
    /// Срабатывает при выборе эффекта или импорте репорта
    /// </summary>
    public void StartExpand()
    {
        _isShowedFeedback = false;
    }

    /// <summary>
    /// Обновляет прогресс в выбранной кнопке эффекта
    /// </summary>
    /// <param name="isInProgress">Состояние прогресса</param>
    public void UpdateSelectedButtonProgress(bool isInProgress)
    {
        if (!_isShowedFeedback)
        {
            // The feedback flag is set only when the button reports that it showed feedback. Later
            // progress updates skip this block until StartExpand clears the flag, so SetUsage runs
            // at most once per expand.
            if (_selectedButton?.ShowFeedbackIfNeeded(isInProgress) is true)
            {
                _isShowedFeedback = true;
                _selectedButton?.SetUsage();
            }
        }
        _selectedButton?.SetInProgress(isInProgress);

        // Every button except the selected one is disabled while in progress and enabled again
        // afterwards. With values ["", "A", "B"], selected index 2 and isInProgress false, buttons
        // 0 and 1 become enabled.
        Values.Except(_selectedButton.ToSingleItemList())
          .ForEachNullSafe(x => x.IsEnabled = !isInProgress);
    }

    /// <summary>
    /// The cast truncates, so 2.7 selects index 2. With three buttons, an update of 0 or 3 selects
    /// nothing and raises no render event, but the 0 is still passed to UpdateValue. A null update
    /// skips UpdateValue entirely.
    /// </summary>
    protected override void UpdateValueCommandExecute(double? update)
    {
        _performanceLogger?.WriteLogStart(Model?.GetParentFilterName(), true);
        // A null update maps to index 0, which selects no button.
        var intValue = (int)update.GetValueOrDefault();
        //Нулевой элемент - пустой, поэтому не обрабатывается
        if (intValue > 0 && intValue < Values.Count)
        {
            _selectedButton = Values[intValue];
            _selectedButton.SetInProgress(true);

            // Besides disabling the other buttons, this clears their feedback flag, so only the
            // selected button can keep feedback from this point on.
            Values.Except(_selectedButton.ToSingleItemList()).ForEachNullSafe(x =>
            {
                x.IsEnabled = false;
                x.IsFeedbackShowed = false;
            });

            ParamRenderStarted?.Invoke();
        }

        if (update.HasValue)
        {
            UpdateValue(update.Value, false);
        }
    }

    /// <summary>
    /// Сбрасывает прогресс в окрашивающих кнопках
    /// </summary>
    public void ResetButtonsProgress()
    {
        // Returns every button to idle and enabled with no feedback. The selected button reference
        // is kept.
        Values.ForEachNullSafe(x =>
        {
            x.IsInProgress = false;
            x.IsEnabled = true;
            x.IsFeedbackShowed = false;
        });
    }

    /// <summary>
    /// Подсвечивает выбранную репортом кнопку
    /// </summary>
    public void UpdateSelectedButton()
    {
        ResetButtonsProgress();

        // If the model's value is 0 or out of range, the previously selected button stays
        // selected, or none if it is null, and the call below then affects only the other buttons.
        var intValue = (int)_model.Value;
        //Нулевой элемент - пустой, поэтому не обрабатывается
        if (intValue > 0 && intValue < Values.Count)
        {
            _selectedButton = Values[intValue];
        }

        // Marks the restored selection as rendering, which disables the other buttons just as a
        // user selection does.
        UpdateSelectedButtonProgress(true);
    }

    /// <summary>
    /// Сбрасывает выбранную кнопку
    /// </summary>
    public void ResetSelection()
    {
        _selectedButton = null;
    }

    /// <summary>
    /// Добавляет заголовок
    /// </summary>
    /// <param name="header">Заголовок</param>
    public void AddHeader(string? header)
    {
        Header = header;
    }
}
