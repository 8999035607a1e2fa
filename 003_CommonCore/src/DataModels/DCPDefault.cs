using System;

namespace Common.Core.DataModels
{
    /// <summary>
    /// Класс, применяемый для хранения пользовательских настроек
    /// используется только для хранения информации, без поддержки интерфейса
    /// </summary>
    [Serializable]
    public class DCPDefault
    {
        /// <summary>
        /// Defaults to empty strings so a deserialized or default-built instance never holds null
        /// names.
        /// </summary>
        public String CanonizedCameraNameModel { get; set; } = String.Empty;

        public String DefaultDcpFileName { get; set; } = String.Empty;

        public DCPDefault()
        {
        }

        /// <summary>
        /// Pairs a camera model name with its default DCP file name.
        /// </summary>
        public DCPDefault(String canonizedCameraNameModel, String defaultDcpFileName)
        {
            CanonizedCameraNameModel = canonizedCameraNameModel;
            DefaultDcpFileName = defaultDcpFileName;
        }
    }
}
