using Cropping.Enums;
using System;
using System.Windows;

namespace Cropping.Helpers;

/// <summary>
/// Finds the styles that this assembly ships for each program.
/// </summary>
public static class ResourceHelper
{
  public static string GetStylesFolder() => "/Cropping;component/src/Styles/";

  public static string GetProjectFolder(AppIDEnum appID) => appID + "/";

  /// <summary>
  /// The resource under <paramref name="key"/> in the resource dictionary at <paramref name="path"/>.
  /// </summary>
  public static T GetResource<T>(string path, string key)
  {
    var dictionary = new ResourceDictionary { Source = new Uri(path, UriKind.Relative) };
    return (T)dictionary[key];
  }
}
