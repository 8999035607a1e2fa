using System.Threading.Tasks;
using Luminar5.Core.Templates.Models;
using Luminar5.UI.Helpers;
using Moq;
using Xunit;

namespace Tests.Luminar5UI
{
    /// <summary>
    /// The templates' commands: only the user's own presets are edited, renamed and shown in their
    /// folder; any preset can be saved as a new one.
    /// </summary>
    public class TemplateCommandValidatorTests
    {
        private static INewTemplateModel Model(TemplateType type) => Mock.Of<INewTemplateModel>(x => x.TemplateType == type);

        [Fact]
        public async Task OnlyUserPresetsAreEditedRenamedAndShown()
        {
            var validator = new TemplateCommandValidator();
            var user = Model(TemplateType.User);
            var purchased = Model(TemplateType.Purchased);

            Assert.True(validator.CanEdit(user) && validator.CanRename(user) && await validator.CanReviewAsync(user) && await validator.CanEditAsync(user));
            Assert.False(validator.CanEdit(purchased) || validator.CanRename(purchased) || await validator.CanReviewAsync(purchased));
            Assert.True(validator.CanSaveAs(purchased));
            Assert.False(validator.CanEdit(null));
        }
    }
}
