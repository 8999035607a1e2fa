using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Common.Localizer.Helpers;
using Luminar.Filters.Models;

namespace Luminar.Filters.ViewModels.BaseEffects;

/// <summary>
/// A list of choices for one effect; the value is the index of the chosen entry.
/// </summary>
public class ComboboxViewModel : BaseEffectViewModel
{
    public ObservableCollection<string> Values { get; }

    public ComboboxViewModel(EffectModel model, List<string> values)
        : base(model)
    {
        Values = new ObservableCollection<string>(values?.Translate() ?? Enumerable.Empty<string>());
    }
}
