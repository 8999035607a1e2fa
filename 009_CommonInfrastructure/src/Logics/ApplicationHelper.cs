using System.Reflection;

namespace Common.Infrastructure.Logics
{
    /// <summary>
    /// Facts about the running program, read from its entry assembly.
    /// </summary>
    public class ApplicationHelper
    {
        public static string GetAboutVersion()
        {
            return Assembly.GetEntryAssembly()?.GetName().Version?.ToString() ?? string.Empty;
        }

        public static string GetCopyright()
        {
            return Assembly.GetEntryAssembly()?.GetCustomAttribute<AssemblyCopyrightAttribute>()?.Copyright ?? string.Empty;
        }
    }
}
