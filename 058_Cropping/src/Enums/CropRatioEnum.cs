namespace Cropping.Enums;

/// <summary>
/// The aspect ratios that a crop frame can be held to; Unchecked holds none, Custom the user's own.
/// </summary>
public enum CropRatioEnum
{
  Unchecked,
  Square,
  Ratio_3_2,
  Ratio_2_3,
  Ratio_4_3,
  Ratio_3_4,
  Ratio_5_4,
  Ratio_4_5,
  Ratio_7_5,
  Ratio_5_7,
  Ratio_16_9,
  Ratio_9_16,
  Ratio_24_36,
  Ratio_36_24,
  Ratio_2_1,
  Ratio_1_2,
  Ratio_3_1,
  Ratio_1_3,
  Ratio_4_1,
  Ratio_1_4,
  Custom
}
