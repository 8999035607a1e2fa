/*
 * Checks how MiplEffectFactory classifies an effect's optional data entries by the entry's value
 * type, with unrecognised types and absent keys reported as Empty. It also checks that parameters
 * of a null effect come back as null.
 */
using System;
using System.Collections.Generic;
using MiplWrapper;
using Xunit;

namespace Tests.MiplWrapper
{
    public class MiplEffectFactoryTests
    {
        /// <summary>
        /// A subclass of List&lt;float&gt;, used to show that a derived list is still classed as
        /// ArrayReal.
        /// </summary>
        private class FloatList : List<float>
        {
        }

        [Fact]
        public void GetOptionalDataType_TellsTheKindByTheExactDataType()
        {
            var factory = new MiplEffectFactory();
            var effect = new MiplEffect("Curves", 1);
            effect.SetOptionalData(new Dictionary<string, object>
            {
                ["points"] = new List<float> { 0.5f },
                ["derived"] = new FloatList(),
                ["name"] = "linear",
                ["tuples"] = new List<Tuple<string, Dictionary<string, float>>>(),
                ["doubles"] = new List<double>(),
            });

            Assert.Equal(OptionalDataEnum.ArrayReal, factory.GetOptionalDataType(effect, "points"));
            Assert.Equal(OptionalDataEnum.ArrayReal, factory.GetOptionalDataType(effect, "derived"));
            Assert.Equal(OptionalDataEnum.String, factory.GetOptionalDataType(effect, "name"));
            Assert.Equal(OptionalDataEnum.ArrayParameter, factory.GetOptionalDataType(effect, "tuples"));
            // A List<double> is not a recognised type, so it gets the same Empty answer as a key
            // that was never set.
            Assert.Equal(OptionalDataEnum.Empty, factory.GetOptionalDataType(effect, "doubles"));
            Assert.Equal(OptionalDataEnum.Empty, factory.GetOptionalDataType(effect, "unset"));
            // The cast selects the MiplEffect overload for the null argument.
            Assert.Null(factory.GetEffectParameters((MiplEffect)null));
        }
    }
}
