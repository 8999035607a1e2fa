/*
 * Combobox view model with a title taken from the translated model name, or null when the name is
 * null.
 */
using System.Collections.Generic;
using Common.Localizer.Helpers;
using Luminar.Filters.Models;

namespace Luminar.Filters.ViewModels.BaseEffects;

public class TitledComboboxViewModel : ComboboxViewModel
{
    public string Title { get; }

    public TitledComboboxViewModel(EffectModel model, List<string> values)
        : base(model, values)
    {
        Title = model.Name?.Translate();
    }
}
