/*
 * Builds a bindable collection that pairs each value of an enum with its translated description,
 * in the order EnumHelper returns the values.
 */
using Common.Infrastructure.Common;
using Common.Infrastructure.Common.Extensions;
using Common.Localizer.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Luminar.DAM.Infrastructure.Helpers;

public static class EnumDescriptionHelper<TEnum> where TEnum : struct, Enum
{
	public static ObservableCollection<KeyValuePair<TEnum, string>> ToObservable()
	{
		List<KeyValuePair<TEnum, string>> list = new List<KeyValuePair<TEnum, string>>();
		foreach (TEnum value in EnumHelper<TEnum>.GetValues())
		{
			KeyValuePair<TEnum, string> item = KeyValuePair.Create(key: value, value: value.GetDescription().Translate());
			list.Add(item);
		}
		// Each call builds a new collection, so changes to one are not seen in another.
		return new ObservableCollection<KeyValuePair<TEnum, string>>(list);
	}
}
