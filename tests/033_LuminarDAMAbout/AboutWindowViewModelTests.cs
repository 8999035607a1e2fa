/*
 * Tests the about window view model, built with a mocked application info, a mocked web helper and
 * a paths provider that points at a temporary settings folder. Each read of EmployeeList asks the
 * web helper. When the web returns nothing, the getter falls back to the list kept from an earlier
 * read. With the Chinese-version flag set, the web is never asked and only employees.txt in the
 * settings folder is read.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Interfaces;
using Common.Web.Interfaces;
using Luminar.DAM.About.ViewModels;
using Moq;
using Xunit;

namespace Tests.LuminarDAMAbout
{
    public class AboutWindowViewModelTests : IDisposable
    {
        /// <summary>
        /// Unique per test instance and deleted recursively in Dispose, so no employees file
        /// carries over between tests.
        /// </summary>
        private readonly string _settingsFolder = Directory.CreateTempSubdirectory().FullName;
        private readonly Mock<IApplicationInfo> _applicationInfo = new Mock<IApplicationInfo>();
        private readonly Mock<ISpecialWebHelper> _webHelper = new Mock<ISpecialWebHelper>();

        public void Dispose() => Directory.Delete(_settingsFolder, true);

        /// <summary>
        /// close defaults to null; only the close test passes an action.
        /// </summary>
        private AboutWindowViewModel CreateViewModel(Action close = null)
        {
            var paths = new Mock<IPathsProvider>();
            paths.Setup(p => p.GetAppSettingsFolder()).Returns(_settingsFolder);
            return new AboutWindowViewModel(close, _applicationInfo.Object, _webHelper.Object, paths.Object);
        }

        [Fact]
        public void EmployeeList_ShowsTheWebList_AndKeepsItForWhenTheWebGivesNone()
        {
            var viewModel = CreateViewModel();

            _webHelper.Setup(w => w.GetEmployeesListAsync()).ReturnsAsync("Ann\nBo");
            Assert.Equal("Ann\nBo", viewModel.EmployeeList);

            _webHelper.Setup(w => w.GetEmployeesListAsync()).ReturnsAsync(string.Empty);
            // An empty web answer does not replace the list already kept.
            Assert.Equal("Ann\nBo", viewModel.EmployeeList);
        }

        [Fact]
        public void EmployeeList_OfTheChineseVersion_NeverAsksTheWeb()
        {
            // The flag is set before construction, and the web mock would return a list if it were
            // asked.
            _applicationInfo.Setup(a => a.IsChineseVersion).Returns(true);
            _webHelper.Setup(w => w.GetEmployeesListAsync()).ReturnsAsync("Ann");
            var viewModel = CreateViewModel();

            // No local file yet, so the list is empty.
            Assert.Equal(string.Empty, viewModel.EmployeeList);

            // The file is written after construction and the next read picks it up, so the file is
            // read again on each read.
            File.WriteAllText(Path.Combine(_settingsFolder, "employees.txt"), "Cy");
            Assert.Equal("Cy", viewModel.EmployeeList);
            _webHelper.Verify(w => w.GetEmployeesListAsync(), Times.Never);
        }

        [Fact]
        public void CloseWindowCommand_ClosesTheWindow()
        {
            var closed = false;

            // Execute calls the action given to the constructor.
            CreateViewModel(() => closed = true).CloseWindowCommand.Execute();

            Assert.True(closed);
        }
    }
}
