namespace Common.Infrastructure.Enums
{
    /// <summary>
    /// The kind of an effect, carried by each effect of a filter: the control that shows it.
    /// </summary>
    public enum EffectType
    {
        slider,
        comboBox,
        titledComboBox,
        tripleButton,
        radioButton,
        checkBox,
        toggleButton,
        autoDevelopButtonModel,
        iconToggleButton,
        textureDataModel,
        OptionalData
    }
}
