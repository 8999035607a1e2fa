using Common.Core.DTO;
using Common.Core.Interfaces;
using Common.PresetsList.Models;
using Moq;
using Xunit;

namespace Tests.CommonPresetsList
{
    /// <summary>
    /// The look's strength as the list item sets it: the slider's percentage becomes the amount
    /// that is applied to the layer.
    /// </summary>
    public class PresetItemModelTests
    {
        [Fact]
        public void StrengthIsKeptInWholePercents()
        {
            var look = new FiltersGroupDTO { Uuid = "look", Amount = 0.756 };
            var model = new PresetItemModel(Mock.Of<IPresetsService>(), look);

            Assert.Equal(0.75, look.Amount, 10);

            model.SetAmount(40);

            Assert.Equal(0.4, model.DTO.Amount, 10);
        }
    }
}
