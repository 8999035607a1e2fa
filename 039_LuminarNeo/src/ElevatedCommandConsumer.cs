/*
 * Runs in helper-process mode: when the command line carries -exec followed by a name, the process
 * runs a prepared instruction file from the temp folder as a batch script instead of starting the
 * UI. The static constructor parses the arguments once. Main checks IsRequested and then calls
 * Execute, which never returns because it ends the process. Results travel back through the same
 * file: it is overwritten with the script's output, or has exception text appended, and the exit
 * code reports success or failure.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace LuminarNeo
{
    internal static class ElevatedCommandConsumer
    {
        private const string ArgumentName="-exec";

        private static string InstructionsFileName
        {
            get;
        }

        public static bool IsRequested
        {
            get;
            private set;
        }

        public static void Execute()
        {
            int returnValue = 0;
            var commandLineFile = InstructionsFileName + ".bat";
            try
            {
                // The instructions are copied to a .bat name so the shell runs them as a batch
                // script; an existing copy is overwritten.
                File.Copy(InstructionsFileName, commandLineFile, true);

                var processStartInfo = new ProcessStartInfo(commandLineFile)
                {
                    CreateNoWindow=true,
                    RedirectStandardOutput=true,
                    StandardOutputEncoding=Encoding.UTF8
                };
                var process = Process.Start(processStartInfo);
                // All output is read before WaitForExit, so a full output pipe cannot stall the
                // child process.
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();

                using (var writer = File.CreateText(InstructionsFileName))
                {
                    writer.Write(output);
                    returnValue = process.ExitCode;
                }
            }
            catch (Exception e)
            {
                returnValue = 1;
                var message = "\n" + new string('-', 100) + "\n\nException was thrown:\n\n";
                File.AppendAllText(InstructionsFileName, message + e);
            }
            finally
            {
                try
                {
                    File.Delete(commandLineFile);
                }
                catch
                {
                    // ignored
                }
            }

            // Exits with the script's own exit code, or with 1 if anything threw.
            Environment.Exit(returnValue);
        }

        static ElevatedCommandConsumer()
        {
            string[] commandLineArgs = Environment.GetCommandLineArgs();
            int indexOfAruments = Array.IndexOf(commandLineArgs, ArgumentName);
            // A value must follow the flag. For example, "-exec job1" gives job1.tmp in the temp
            // folder, while "-exec" as the last argument leaves IsRequested false.
            IsRequested = indexOfAruments >= 0 && commandLineArgs.Length > indexOfAruments + 1;

            if (IsRequested)
            {
                InstructionsFileName = Path.Combine(Path.GetTempPath(), commandLineArgs[indexOfAruments + 1] + ".tmp");
            }
        }
    }
}
