/*
 * Copies an optional-data payload into a new object, so the copy can be edited without touching
 * the source. The payload's runtime type is picked by an OptionalDataTypes value. Copy handles the
 * payload itself. CopyOptionalDataInfo handles the companion info object, which only NamedString
 * carries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Infrastructure.Enums;

namespace Common.Infrastructure.Common
{
    public static class CopyOptionalData
    {
        public static object Copy(object optionalData, OptionalDataTypes optionalDataType)
        {
            switch (optionalDataType)
            {
                case OptionalDataTypes.ArrayReal:
                    // A payload that is not a List<float>, including null, yields null rather than
                    // an exception; ToList builds a new list with the same values.
                    var arrayReal = optionalData as List<float>;

                    if (arrayReal == null)
                        return null;

                    return arrayReal.ToList();

                case OptionalDataTypes.NamedString:
                case OptionalDataTypes.String:
                {
                    // Both string kinds are copied the same way; a non-string or null payload
                    // becomes an empty string, not null.
                    if (optionalData is string str)
                        return string.Copy(str);

                    return string.Empty;
                }

                case OptionalDataTypes.ArrayParameter:
                {
                    var arrayParameter = optionalData as List<Tuple<string, Dictionary<string, float>>>;

                    List<Tuple<string, Dictionary<string, float>>> result =
                        new List<Tuple<string, Dictionary<string, float>>>();

                    // Each curve gets a new tuple and a new dictionary, so editing copied points
                    // leaves the source unchanged; the immutable name string is shared.
                    foreach (Tuple<string, Dictionary<string, float>> curve in arrayParameter)
                    {
                        Dictionary<string, float> points =
                            curve.Item2.ToDictionary(x => x.Key, x => x.Value);

                        Tuple<string, Dictionary<string, float>> t =
                            new Tuple<string, Dictionary<string, float>>(curve.Item1, points);

                        result.Add(t);
                    }

                    return result;
                }

                // Image payloads and any type not listed return null.
                case OptionalDataTypes.Image:
                    return null;
            }

            return null;
        }

        public static object CopyOptionalDataInfo(object optionalDataInfo, OptionalDataTypes optionalDataType)
        {
            if (optionalDataType == OptionalDataTypes.NamedString)
            {
                if (optionalDataInfo is string str)
                    return string.Copy(str);

                return string.Empty;
            }

            return null;
        }
    }
}
