using System;
using System.Windows.Input;

using Common.Infrastructure.Interfaces.Cursors;

namespace Common.Luminosity
{
    /// <summary>
    /// Luminosity picker cursor
    /// </summary>
    public class LuminosityPickerCursor : IDynamicCursor
    {
        /// <summary>
        /// Cursor
        /// </summary>
        public IDisposable Cursor { get; } = System.Windows.Input.Cursors.Cross;
    }
}
