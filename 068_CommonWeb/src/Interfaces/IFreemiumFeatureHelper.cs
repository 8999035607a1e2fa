using System;
using Common.Settings.Freemium;

namespace Common.Web.Interfaces
{
    /// <summary>
    /// What a free account may still do: whether the account is a free one, which tools are
    /// counted and how many uses of each are left, as the account's licence answers.
    /// </summary>
    public interface IFreemiumFeatureHelper
    {
        bool IsFreemium { get; }

        event Action ToolsAttemptsCountChanged;

        event Action UpdateFreemiumInfoForUser;

        /// <summary>
        /// Raised with the feature whose remaining uses changed.
        /// </summary>
        event Action<FreemiumFeatures> AttemptsCountChanged;

        int GetRemainingAttemptsCount(FreemiumFeatures feature);

        /// <summary>
        /// Records one use of the feature.
        /// </summary>
        void ChangeAttemptsCount(FreemiumFeatures feature);

        /// <summary>
        /// Offers the upgrade to a paid plan.
        /// </summary>
        void ShowUpgrade();

        bool IsFreemiumTool(FreemiumTools tool);

        int GetToolRemainingAttemptsCount(FreemiumTools tool);

        /// <summary>
        /// Whether the open photo is the tutorial's, on which counted tools stay usable.
        /// </summary>
        bool CheckIsTutorialPhoto();
    }
}
