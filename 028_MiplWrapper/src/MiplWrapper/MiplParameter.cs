namespace MiplWrapper
{
    /// <summary>
    /// A parameter of a MiplEffect; the effect sets its value.
    /// </summary>
    public class MiplParameter : IMiplParameter
    {
        private readonly string _name;
        private readonly float _defaultValue;

        public MiplParameter(string name, float defaultValue)
        {
            _name = name;
            _defaultValue = defaultValue;
            Value = defaultValue;
        }

        internal float Value { get; set; }

        public string GetName() => _name;

        public float GetValue() => Value;

        public float GetDefaultValue() => _defaultValue;
    }
}
