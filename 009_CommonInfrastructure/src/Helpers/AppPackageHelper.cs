using System.Runtime.InteropServices;
using System.Text;

namespace Common.Infrastructure.Helpers
{
    /// <summary>
    /// Whether the program runs from an installed app package (it then has a package identity).
    /// </summary>
    public static class AppPackageHelper
    {
        private const int AppModelErrorNoPackage = 15700;

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        private static extern int GetCurrentPackageFullName(ref int packageFullNameLength, StringBuilder packageFullName);

        public static bool IsRunningAsPackagedProcess()
        {
            int length = 0;
            return GetCurrentPackageFullName(ref length, null) != AppModelErrorNoPackage;
        }
    }
}
