using Luminar.DAM.Core.Enums;

namespace Luminar.DAM.Core.Settings
{
    /// <summary>
    /// The guided tutorials' progress kept in the state settings, by tutorial id.
    /// </summary>
    public class GuidedTutorialStatesDataModel
    {
        public SerializableDictionary<string, TutorialStateEnum> Original { get; set; } = new SerializableDictionary<string, TutorialStateEnum>();
    }
}
