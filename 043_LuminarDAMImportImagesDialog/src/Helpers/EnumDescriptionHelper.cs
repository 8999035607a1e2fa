/*
 * Builds a bindable list of an enum's values for selection controls: each value from EnumHelper is
 * paired with its description run through Translate, in the order EnumHelper yields them.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Luminar.DAM.Infrastructure.Enums.Import;
using Common.Infrastructure.Common;
using Common.Localizer.Helpers;
using Common.Infrastructure.Common.Extensions;

namespace Luminar.DAM.ImportImagesDialog.Helpers
{
    static class EnumDescriptionHelper<TEnum>
        where TEnum : struct
    {
        public static ObservableCollection<KeyValuePair<TEnum, string>> ToObservable()
        {
            var result = new List<KeyValuePair<TEnum, string>>();
            foreach (var action in EnumHelper<TEnum>.GetValues())
            {
                // The value stays the key, so a selection binds back to the enum value itself.
                var res = KeyValuePair.Create(action, action.GetDescription().Translate());
                result.Add(res);
            }

            return new ObservableCollection<KeyValuePair<TEnum, string>>(result);
        }
    }
}
