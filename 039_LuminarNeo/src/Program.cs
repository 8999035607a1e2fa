/*
 * Chooses between two modes at process start. With -exec, ElevatedCommandConsumer runs a prepared
 * batch file from the temp folder, writes its output back and exits with the script's code.
 * Otherwise Main checks that the Visual C++ runtime is installed and at least as new as the
 * redistributable shipped beside the executable, and installs it quietly if not. It then sets two
 * WPF compatibility options and runs the App. The registry lookup and the installer choice both
 * switch between arm64 and x64 based on the running process's architecture.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;

namespace LuminarNeo
{
    internal class Program
    {
        [STAThread]
        public static void Main()
        {
            // This check comes first, so helper mode never runs the runtime check or creates the
            // UI; Execute ends the process itself.
            if (ElevatedCommandConsumer.IsRequested)
            {
                ElevatedCommandConsumer.Execute();

                return;
            }

            var vcVersion = GetVCVersion();
            var vcReDistVersion = GetRedistVCVersion();

            // No installed runtime, or one older than the bundled installer, leads to a silent
            // install. If the bundled file is absent, its version is null and the comparison is
            // false.
            if (vcVersion == null || vcVersion < vcReDistVersion)
            {
                InstallVCRedist();
            }

            // Both compatibility settings are applied before the App instance and its windows are
            // created.
            CoreCompatibilityPreferences.EnableMultiMonitorDisplayClipping = true;

            AppContext.SetSwitch("Switch.System.Windows.Media.GraphicsIgnoreDwmFlushErrors", true);

            var app = new App();

            app.InitializeComponent();
            app.Run();
        }

        private static Version GetVCVersion()
        {
            Version version = null;
            string vcKeyPath = RuntimeInformation.ProcessArchitecture == Architecture.Arm64 ?
                               @"SOFTWARE\Microsoft\VisualStudio\14.0\VC\Runtimes\arm64" :
                               @"SOFTWARE\Microsoft\VisualStudio\14.0\VC\Runtimes\x64";

            // The using declaration disposes the key when the method returns. If the key is
            // missing, OpenSubKey gives null and the method returns null.
            using var vcKey = Registry.LocalMachine.OpenSubKey(vcKeyPath);

            if (vcKey != null)
            {
                var getVersionResult = vcKey.GetValue("Version");
                // A missing Installed value counts as 0, so only an explicit 1 lets the version
                // count.
                int checkInstall = (int)(vcKey.GetValue("Installed") ?? 0);

                if (getVersionResult != null && checkInstall == 1 &&
                    Version.TryParse(getVersionResult.ToString().TrimStart('v'), out Version ver))

                {
                    version = ver;
                }
            }

            return version;
        }

        private static Version GetRedistVCVersion()
        {
            Version version = null;
            string vcReDistVersionName = RuntimeInformation.ProcessArchitecture == Architecture.Arm64 ? "VC_redist.arm64.exe" : "VC_redist.x64.exe";
            string fileLocation = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, vcReDistVersionName);

            if (File.Exists(fileLocation))
            {
                // The bundled installer's ProductVersion has to be in a format the Version
                // constructor accepts, or this line throws.
                version = new Version(FileVersionInfo.GetVersionInfo(fileLocation).ProductVersion);
            }

            return version;
        }

        private static void InstallVCRedist()
        {
            string vcReDist = RuntimeInformation.ProcessArchitecture == Architecture.Arm64 ? "VC_redist.arm64.exe" : "VC_redist.x64.exe";
            // /q runs the installer silently, and WaitForExit keeps startup from going on until it
            // is done.
            var process = Process.Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, vcReDist), "/q");

            process.WaitForExit();
        }
    }

    internal static class ElevatedCommandConsumer
    {
        private const string ArgumentName = "-exec";

        private static string InstructionsFileName { get; }

        static ElevatedCommandConsumer()
        {
            var args = Environment.GetCommandLineArgs();
            var index = Array.IndexOf(args, ArgumentName);
            // For example, "-exec job1" resolves to job1.tmp in the temp folder; "-exec" as the
            // final argument leaves IsRequested false and the path null.
            IsRequested = index >= 0 && args.Length > index + 1;

            if (IsRequested)
                InstructionsFileName = Path.Combine(Path.GetTempPath(), args[index + 1] + ".tmp");
        }

        public static bool IsRequested { get; private set; }

        public static void Execute()
        {
            var result = 0;

            var instructionsExecutable = InstructionsFileName + ".bat";

            try
            {
                // A .bat copy makes the shell run the instructions as a batch script; any leftover
                // copy is overwritten.
                File.Copy(InstructionsFileName, instructionsExecutable, true);
                var startInfo = new ProcessStartInfo(instructionsExecutable) { CreateNoWindow = true, RedirectStandardOutput = true, StandardOutputEncoding = System.Text.Encoding.UTF8 };
                var process = Process.Start(startInfo);
                // All output is read before WaitForExit, so a full output pipe cannot deadlock the
                // child.
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();

                using (var writer = File.CreateText(InstructionsFileName))
                {
                    writer.Write(output);
                    // The script's exit code becomes the process exit code below. An exception
                    // instead gives 1, and the exception text is appended after a dashed
                    // separator.
                    result = process.ExitCode;
                }
            }
            catch (Exception ex)
            {
                result = 1;
                var extraData = "\n" + new string('-', 100) + "\n" + "\n" + "Exception was thrown:" + "\n" + "\n";
                File.AppendAllText(InstructionsFileName, extraData + ex);
            }
            finally
            {
                try
                {
                    // The temporary .bat is deleted on every path; a failed delete is ignored so
                    // it cannot change the exit code.
                    File.Delete(instructionsExecutable);
                }
                catch { }
            }

            Environment.Exit(result);
        }
    }
}
