using Priority_Queue;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using Common.Core.Tasks.OperationItems;
using Common.Infrastructure.Common.CrashLogging;

namespace Common.Core
{
    using Common.Infrastructure.Common.Collections.Interfaces;

    /// <summary>
    /// Pairs a volume letter with a serial number under a two-part key.
    /// </summary>
    public class VolumeLetterSerialNumberLink : IDoubleKey<string, string>
    {
        public string VolumeLetter { get; set; }
        public string VolumeSerialNumber { get; set; }

        /// <summary>
        /// The key is set independently of VolumeLetter and VolumeSerialNumber; nothing here keeps
        /// them in step.
        /// </summary>
        public (string, string) Key { get; set; }

        /// <summary>
        /// Будем считать присутствие двух и более объектов с одинаковыми данными тома в загрузочном списке дубликатами.
        /// </summary>
        public bool IsDuplicatedVolumeInfo { get; set; }
    }
}
