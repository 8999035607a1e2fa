using Common.Web.DataModels;
using Luminar.GuidedTutorial.Models.Enums;

namespace Luminar.GuidedTutorial.Helpers
{
    /// <summary>
    /// Maps questionnaire experience values to guided tutorial levels.
    /// </summary>
    public static class GuidedTutorialLevelResolver
    {
        /// <summary>
        /// Resolves the preferred level from questionnaire answers.
        /// </summary>
        public static LevelEnum? Resolve(QuestionnaireAnswers answers)
        {
            // Only answers 1, 2 and 3 map to a level; a null answers object or any other value
            // gives null, meaning no preferred level.
            return answers?.Experience switch
            {
                1 => LevelEnum.Beginner,
                2 => LevelEnum.Intermediate,
                3 => LevelEnum.Advanced,
                _ => null
            };
        }
    }
}
