/*
 * Tests the in-place rename flow of BaseTemplateActionsViewModel through Look, a small subclass
 * that exposes RenameAsync and records the name passed to RenameTemplate. The task that
 * RenameAsync returns stays pending while IsNameEditing is true, and it completes only after
 * NameChangedCommand receives an edit that ends the editing. The dialog is a Moq object, so the
 * tests can verify whether the error dialog was shown.
 */
using System.Threading.Tasks;
using Common.UI;
using Luminar5.Core.Templates.Dialogs;
using Luminar5.Core.Templates.Models;
using Luminar5.UI.ViewModels.RightPanel.Templates.Base;
using Moq;
using Xunit;

namespace Tests.Luminar5UI
{
    /// <summary>
    /// Renaming a look in place: the edit opens, a confirmed name is trimmed and handed on, an
    /// unchanged or cancelled name renames nothing, and a failed rename shows the error dialog.
    /// (The look view models that build on this need the WPF dispatcher; the rule is followed here.)
    /// </summary>
    public class TemplateRenameTests
    {
        /// <summary>
        /// Renamed stays null until RenameTemplate runs, so null shows that no rename was
        /// attempted. Succeeds is the value RenameTemplate returns, so setting it to false makes
        /// the rename fail.
        /// </summary>
        private sealed class Look : BaseTemplateActionsViewModel
        {
            public string Renamed;
            public bool Succeeds = true;

            public Look(ITemplateDialog dialog) : base(dialog)
            {
            }

            public Task Rename(INewTemplateModel model) => RenameAsync(model);

            public override bool RenameTemplate(string newName)
            {
                Renamed = newName;
                return Succeeds;
            }
        }

        private readonly Mock<ITemplateDialog> _dialog = new Mock<ITemplateDialog>();

        private static INewTemplateModel Model(string name) => Mock.Of<INewTemplateModel>(x => x.Name == name);

        /// <summary>
        /// Every confirmed edit claims the previous text was "Old", and only NewText varies.
        /// </summary>
        private static void Confirm(Look look, string text) =>
            look.NameChangedCommand.Execute(new EditableTextChangedEventArgs { PreviewsText = "Old", NewText = text, Reason = TextChangeReason.Confirm });

        [Fact]
        public async Task A_confirmed_name_is_trimmed_and_renames_the_look()
        {
            var look = new Look(_dialog.Object);
            var renaming = look.Rename(Model("Old"));
            Assert.True(look.IsNameEditing);

            // A name that is blank once trimmed is refused: editing stays open and the rename task
            // keeps waiting.
            Confirm(look, "  ");
            Assert.True(look.IsNameEditing);
            // " Warm " is trimmed to "Warm" before RenameTemplate receives it.
            Confirm(look, " Warm ");
            await renaming;

            Assert.Equal("Warm", look.Renamed);
            Assert.False(look.IsNameEditing);
            _dialog.Verify(x => x.SomethingWentWrongDialog(), Times.Never);
        }

        [Fact]
        public async Task A_cancelled_or_unchanged_name_renames_nothing_and_a_failed_rename_shows_the_error()
        {
            var look = new Look(_dialog.Object);
            var renaming = look.Rename(Model("Old"));
            // A cancelled edit ends editing and never calls RenameTemplate.
            look.NameChangedCommand.Execute(new EditableTextChangedEventArgs { Reason = TextChangeReason.Cancel });
            await renaming;
            renaming = look.Rename(Model("Old"));
            // Confirming the unchanged name "Old" also skips RenameTemplate, so Renamed is still
            // null after both attempts.
            Confirm(look, "Old");
            await renaming;
            Assert.Null(look.Renamed);

            // When RenameTemplate returns false, the new name was still passed to it, and the
            // error dialog appears once.
            look.Succeeds = false;
            renaming = look.Rename(Model("Old"));
            Confirm(look, "New");
            await renaming;
            Assert.Equal("New", look.Renamed);
            _dialog.Verify(x => x.SomethingWentWrongDialog(), Times.Once);
        }
    }
}
