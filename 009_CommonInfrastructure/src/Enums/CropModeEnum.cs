namespace Common.Infrastructure.Enums
{
    /// <summary>
    /// Crop aspect modes. The first run mirrors the crop control's ratios (Cropping.Enums.CropRatioEnum);
    /// the second is the list the crop toolbar offers, where ImageRatio keeps the image's own ratio,
    /// Free holds none and CustomApect is the user's own.
    /// </summary>
    public enum CropModeEnum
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
        Free,
        ImageRatio,
        Ratio1_67,
        Ratio1_85,
        Ratio2_35,
        Ratio2_39,
        Ratio1_2,
        Ratio2_3,
        Ratio3_4,
        Ratio4_5,
        Ratio8_10,
        Ratio5_7,
        Ratio16_20,
        Ratio4_6,
        Ratio5_2,
        Ratio10_13,
        Ratio15_10,
        Ratio4_3,
        Ratio3_2,
        CustomApect,

        /// <summary>
        /// The crop panel's list: Freeform and 1:1 are the crop control's Unchecked and Square,
        /// Original keeps the image's ratio, Auto lets the program choose and Ratio_W_H is a
        /// custom ratio with its width and height.
        /// </summary>
        Freeform = Unchecked,
        Ratio_1_1 = Square,
        Original = CustomApect + 1,
        Auto,
        Ratio_3_5,
        Ratio_5_3,
        Ratio_W_H,

        /// <summary>
        /// The panorama crop's list: a ratio each, hRect_W_H landscape and vRect_W_H portrait.
        /// </summary>
        FourByThreeRect,
        GoldenRatioRect,
        HDTVRect,
        Φ16Rect,
        hRect_219,
        hRect_169,
        hRect_1610,
        hRect_85,
        hRect_75,
        hRect_54,
        hRect_32,
        vRect_219,
        vRect_916,
        vRect_610,
        vRect_58,
        vRect_75,
        vRect_45,
        vRect_32,
        vRect_129,

        /// <summary>
        /// A crop mode with no fixed ratio, where the crop panel offers its composition as it
        /// does for Custom.
        /// </summary>
        NoXmp
    }
}
