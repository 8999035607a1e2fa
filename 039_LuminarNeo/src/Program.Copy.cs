/*
 * Serves as the process entry point. It first switches to the elevated command mode when that is
 * requested; otherwise it makes sure the Visual C++ runtime is present before starting the WPF
 * application. The installed runtime version is read from the registry for the process
 * architecture. It is compared with the product version of the redistributable shipped next to the
 * executable. A missing or older runtime triggers a quiet install that blocks until it ends.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using Microsoft.Win32;

namespace LuminarNeo
{
  class Program
  {
    [STAThread]
    public static void Main()
    {
      if (ElevatedCommandConsumer.IsRequested)
      {
        ElevatedCommandConsumer.Execute();
        return;
      }

      var vcVersion = GetVCVersion();
      var vcRedistVersion = GetRedistVCVersion();

      // A missing installed version, or one older than the bundled one, triggers the install.
      // Comparing with a null bundled version gives false.
      if (vcVersion==null || vcVersion < vcRedistVersion)
      {
        InstallVCRedist();
      }

      CoreCompatibilityPreferences.EnableMultiMonitorDisplayClipping = true;
      var app = new App();
      app.InitializeComponent();
      app.Run();
    }

    private static Version GetVCVersion()
    {
      Version vcVersion=null;
      string rtKeyPath=RuntimeInformation.ProcessArchitecture==Architecture.Arm64
        ? @"SOFTWARE\Microsoft\VisualStudio\14.0\VC\Runtimes\arm64"
        : @"SOFTWARE\Microsoft\VisualStudio\14.0\VC\Runtimes\x64";

      using (var runtimeKey=Registry.LocalMachine.OpenSubKey(rtKeyPath))
      {
        if (runtimeKey!=null)
        {
          var versionValue=runtimeKey.GetValue("Version");
          // Installed must equal 1 for the registry version to count; a missing value is treated
          // as 0.
          var installedValue=(int)(runtimeKey.GetValue("Installed") ?? 0);
          if (versionValue!=null && installedValue==1
                                 && Version.TryParse(versionValue.ToString().TrimStart('v'),out var rtVersion))
          {
            vcVersion=rtVersion;
          }
        }
      }

      return vcVersion;
    }

    private static Version GetRedistVCVersion()
    {
      Version redistVersion=null;
      string redistFileName=RuntimeInformation.ProcessArchitecture==Architecture.Arm64
        ? "VC_redist.arm64.exe"
        : "VC_redist.x64.exe";
      string filePath=Path.Combine(AppDomain.CurrentDomain.BaseDirectory,redistFileName);
      if (File.Exists(filePath))
      {
        redistVersion=new Version(FileVersionInfo.GetVersionInfo(filePath).ProductVersion);
      }

      return redistVersion;
    }

    private static void InstallVCRedist()
    {
      string redistFileName=RuntimeInformation.ProcessArchitecture==Architecture.Arm64
        ? "VC_redist.arm64.exe"
        : "VC_redist.x64.exe";
      // /q runs the installer without UI, and WaitForExit holds startup until it has finished.
      var process=Process.Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory,redistFileName),"/q");
      process.WaitForExit();
    }
  }
}
