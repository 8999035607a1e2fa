using System.Collections.Generic;
using System.Linq;

namespace MiplWrapper
{
    /// <summary>
    /// One effect of an adjustment layer: its parameters and the optional data set on them. The
    /// engine has no catalogue of effect parameters here, so a parameter comes into being, with a
    /// default of 0, the first time a value is set on it.
    /// </summary>
    public class MiplEffect
    {
        private readonly uint _id;
        private readonly List<MiplParameter> _parameters = new List<MiplParameter>();
        private readonly Dictionary<string, object> _optionalData = new Dictionary<string, object>();

        public MiplEffect(string name, uint id)
        {
            Name = name;
            _id = id;
        }

        public string Name { get; }

        public uint GetId() => _id;

        public List<IMiplParameter> GetParameters() => _parameters.Cast<IMiplParameter>().ToList();

        /// <summary>
        /// Parameters whose value differs from their default: what the effect suggests keeping.
        /// </summary>
        public List<IMiplParameter> GetSuggestedParameters() => _parameters.Where(p => p.Value != p.GetDefaultValue()).Cast<IMiplParameter>().ToList();

        public void SetParameterValue(string nameParameter, float value)
        {
            MiplParameter parameter = _parameters.FirstOrDefault(p => p.GetName() == nameParameter);
            if (parameter == null)
            {
                parameter = new MiplParameter(nameParameter, 0f);
                _parameters.Add(parameter);
            }
            parameter.Value = value;
        }

        public void SetParametersDefault()
        {
            foreach (MiplParameter parameter in _parameters)
                parameter.Value = parameter.GetDefaultValue();
        }

        public void SetOptionalData(Dictionary<string, object> parameters)
        {
            foreach (KeyValuePair<string, object> pair in parameters)
                _optionalData[pair.Key] = pair.Value;
        }

        public void SetOptionalData(string nameParameter, object optionalData)
        {
            _optionalData[nameParameter] = optionalData;
        }

        /// <summary>
        /// Null when nothing was set under that name.
        /// </summary>
        public object GetOptionalData(string nameParameter)
        {
            return _optionalData.TryGetValue(nameParameter, out object data) ? data : null;
        }
    }
}
