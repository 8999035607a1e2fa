namespace Cropping.Enums;

/// <summary>
/// The programs whose crop views this assembly styles; each has its own folder of styles.
/// </summary>
public enum AppIDEnum
{
  Default
}
