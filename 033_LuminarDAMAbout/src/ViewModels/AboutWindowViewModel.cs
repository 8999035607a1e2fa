using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Logics.Loggers;
using Common.Localizer.Helpers;
using Common.MVVM;
using Common.Web.Interfaces;
using Prism.Commands;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace Luminar.DAM.About.ViewModels;

public class AboutWindowViewModel : ObservableItem
{
    private readonly Action _closeAction;
    private readonly IApplicationInfo _applicationInfo;
    private readonly ISpecialWebHelper _specialWebHelper;
    private readonly string _employeesFilePath;
    private readonly string _employeesFile = "employees.txt";
    
    /// <summary>
    /// closeAction may be null, in which case CloseWindow does nothing.
    /// </summary>
    public AboutWindowViewModel(Action closeAction, IApplicationInfo applicationInfo, ISpecialWebHelper specialWebHelper, IPathsProvider pathsProvider)
    {
        _closeAction = closeAction;
        _applicationInfo = applicationInfo;
        _specialWebHelper = specialWebHelper;
        // The path is fixed here, so the web result is saved to the same file that the fallback
        // later reads.
        _employeesFilePath = Path.Combine(pathsProvider.GetAppSettingsFolder(), _employeesFile);
    }

    public string AppName => _applicationInfo.AppName;

    public string ProductVersion
    {
        get
        {
            // The label is translated before uppercasing, so the localized word is shown in
            // capitals.
            string productVersion = $"{"Version".Translate()} {ApplicationHelper.GetAboutVersion()}";
            return productVersion.ToUpperInvariant();
        }
    }

    public string Copyright
    {
        get
        {
            string copyright = ApplicationHelper.GetCopyright() + Environment.NewLine + "All Rights Reserved.".Translate();
            return copyright.ToUpperInvariant();
        }
    }

    public string EmployeeList
    {
        // Nothing is cached, so every read of this property repeats the web request and the file
        // access.
        get => GetEmployeeList();
    }

    public DelegateCommand CloseWindowCommand
    {
        get => new (CloseWindow);
    }

    private void CloseWindow()
    {
        _closeAction?.Invoke();        
    }

    private string GetAppName()
    {
        var appName = _applicationInfo.AppName;
        if (_applicationInfo.AppVersion.Major != 0 &&
            _applicationInfo.AppVersion.Minor != 0)
        {
            appName += $" Update {_applicationInfo.AppVersion.Minor}";
        }

        return appName;
    }

    private string GetEmployeeList()
    {
        // The Chinese version skips the web request and yields an empty string, which forces the
        // local fallback below.
        string webEmployeeList = _applicationInfo.IsChineseVersion ?
            string.Empty :
            Task.Run(TryGetEmployeeListFromWeb).GetResultSafe();
        
        string result;

        // A null reply from the web and an empty reply both fall back to the stored list.
        if (string.IsNullOrEmpty(webEmployeeList))
        {
            result = GetHardcodedEmployeeList();
        }
        else
        {
            result = webEmployeeList;
            // A failed save is only logged, and the web list is still returned.
            OverwriteHardcodedList(webEmployeeList);
        }

        return result;
    }

    private void OverwriteHardcodedList(string list)
    {
        try
        {
            File.WriteAllText(_employeesFilePath, list);
        }
        catch (Exception e)
        {
            Log.Warning("Cannot update employees.txt");
            Log.Warning(e);            
        }
    }

    private string GetHardcodedEmployeeList()
    {
        string result = string.Empty;

        try
        {
            // The settings file takes precedence over the embedded resource, and a resource read
            // error is logged by the same catch.
            result = File.Exists(_employeesFilePath) ? File.ReadAllText(_employeesFilePath) : GetListFromResource();
        }
        catch (Exception e)
        {
            Log.Warning("Cannot read employees.txt");
            Log.Warning(e);            
        }

        return result;
    }

    private string GetListFromResource()
    {
        string result = string.Empty;

        Assembly assembly = Assembly.GetExecutingAssembly();
        // Manifest resource names carry a namespace prefix, so the name is matched on its ending,
        // and the first match wins.
        string? resourceName = assembly.GetManifestResourceNames().FirstOrDefault(str => str.EndsWith(_employeesFile));

        // If no resource or stream is found, the result stays empty.
        if (resourceName != null)
        {
            using Stream? stream = assembly.GetManifestResourceStream(resourceName);
            if (stream != null)
            {
                using StreamReader reader = new (stream);
                result = reader.ReadToEnd();
            }
        }

        return result;
    }

    private async Task<string> TryGetEmployeeListFromWeb()
    {
        return await _specialWebHelper.GetEmployeesListAsync();
    }
}
