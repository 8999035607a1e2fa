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
  Custom,

  // The panorama crop's ratios: Original keeps the image's own, Sq135Rect and Film35Rect are 4:3
  // and 3:4, the Φ ratios golden ones, hRect_W_H landscape and vRect_W_H portrait.
  Original,
  Sq135Rect,
  Film35Rect,
  Φ23Rect,
  Φ32Rect,
  Φ16Rect,
  hRect_103,
  hRect_219,
  hRect_169,
  hRect_1610,
  hRect_32,
  hRect_75,
  hRect_54,
  hRect_85,
  hRect_129,
  vRect_129,
  vRect_58,
  vRect_45,
  vRect_75,
  vRect_32,
  vRect_610,
  vRect_916,
  vRect_219
}
