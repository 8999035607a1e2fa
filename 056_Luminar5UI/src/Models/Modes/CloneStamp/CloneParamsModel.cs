/*
 * Tracks whether a clone has been applied, either restoring that flag from a parameter dictionary
 * keyed by mode name or setting it directly when a clone runs.
 */
using Common.ImageProcessing.Base.Parameters;
using System.Collections.Generic;

namespace Luminar5.UI.Models.Modes.CloneStamp
{
    public class CloneParamsModel
    {
        public const string ModeName = "CLONE";
        private const string CloneParam = "CLONE_GEOMETRY";
        public bool IsCloneExecuted { get; private set; }
        private const double DefaultValue = 0f;

        /// <summary>
        /// A null dictionary or one with no "CLONE" entry resets the flag to false. With an entry,
        /// only a CLONE_GEOMETRY parameter changes the flag; without one, the flag keeps its
        /// previous value.
        /// </summary>
        public void SetMiplParams(Dictionary<string, List<IParameter>> miplParams)
        {
            if (miplParams != null && miplParams.ContainsKey(ModeName))
            {
                miplParams[ModeName].ForEach(param => SetValue(param));
            }
            else
            {
                InitParams();
            }
        }

        public void CloneExecuted()
        {
            IsCloneExecuted = true;
        }

        public bool IsParamsChanged()
        {
            return IsCloneExecuted;
        }

        private void SetValue(IParameter param)
        {
            string name = param.GetName();

            // A value of 0 gives false, and any other value (for example 0.5) gives true.
            if(name == CloneParam)
                IsCloneExecuted = param.GetValue() != DefaultValue;
        }

        private void InitParams()
        {
            IsCloneExecuted = false;
        }
    }
}
