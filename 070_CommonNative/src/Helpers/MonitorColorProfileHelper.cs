using System.Runtime.InteropServices;
using System.Text;

namespace Common.Native.Helpers
{
    /// <summary>
    /// Windows' colour management calls (mscms).
    /// </summary>
    public static class MonitorColorProfileHelper
    {
        [DllImport("mscms.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool GetColorDirectory(string machineName, StringBuilder buffer, ref uint size);

        /// <summary>
        /// The folder that holds the installed colour profiles, or null when Windows does not tell it.
        /// </summary>
        public static string GetColorDirectory()
        {
            uint size = 520;
            var buffer = new StringBuilder((int)size);
            return GetColorDirectory(null, buffer, ref size) ? buffer.ToString() : null;
        }
    }
}
