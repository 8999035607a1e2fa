namespace Common.Web.DataModels
{
    /// <summary>
    /// The user's answers to the start questionnaire: the experience level chosen (1 to 3) and,
    /// for each main interest, 1 when it is selected.
    /// </summary>
    public class QuestionnaireAnswers
    {
        public int? Experience { get; set; }

        public int? MainlyEnhancements { get; set; }

        public int? MainlyTravelEdit { get; set; }

        public int? MainlyRetouching { get; set; }

        public int? MainlyCreativeEdit { get; set; }
    }
}
