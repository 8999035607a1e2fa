/*
 * Radio button view model whose options are the translated given values; a null list gives an
 * empty Values collection instead of failing.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Common.Localizer.Helpers;
using Luminar.Filters.Models;

namespace Luminar.Filters.ViewModels.BaseEffects;

public class RadioButtonViewModel : BaseEffectViewModel
{
    public ObservableCollection<string> Values { get; }

    public RadioButtonViewModel(EffectModel model, List<string> values)
        : base(model)
    {
        IEnumerable<string> translatedValues = values?.Translate();
        Values = new ObservableCollection<string>(translatedValues ?? Enumerable.Empty<string>());
    }
}
