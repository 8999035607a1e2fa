/*
 * Tracks three erase flags (masked erase, dust and wires), restoring them from the "ERASE" entry
 * of a parameter dictionary or setting them as each erase action runs. SetMiplParams passes each
 * parameter in that entry through SetValue, and IsParamsChanged reports whether any flag is set.
 */
using Common.ImageProcessing.Base.Parameters;
using System.Collections.Generic;

namespace Luminar5.UI.Models.Modes.Erase
{
    public class EraseParamsModel
    {
        private const string ModeName = "ERASE";
        private const string NameEraseExecuted = "ERASE_MASKED";
        private const string NameEraseDust = "ERASE_DUST";
        private const string NameEraseWires = "ERASE_WIRES";
        public bool IsEraseExecuted { get; private set; }
        public bool IsEraseDust { get; private set; }
        public bool IsEraseWires { get; private set; }
        private const double DefaultValue = 0f;

        /// <summary>
        /// A null dictionary or a missing ERASE entry clears all three flags. With an entry, only
        /// the flags named in its list are overwritten; the others keep their previous values.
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

        public void EraseExecuted()
        {
            IsEraseExecuted = true;
        }

        public void EraseDustExecuted()
        {
            IsEraseDust = true;
        }

        public void EraseWiresExecuted()
        {
            IsEraseWires = true;
        }

        public bool IsParamsChanged()
        {
            // True as soon as at least one of the three erase kinds has been recorded.
            return IsEraseExecuted || IsEraseDust || IsEraseWires;
        }

        private void SetValue(IParameter param)
        {
            string name = param.GetName();

            // Parameters with any other name are ignored. A value of zero clears the matching
            // flag, and anything else sets it.
            switch (name)
            {
                case NameEraseExecuted:
                    IsEraseExecuted = param.GetValue() != DefaultValue;
                    break;

                case NameEraseDust:
                    IsEraseDust = param.GetValue() != DefaultValue;
                    break;

                case NameEraseWires:
                    IsEraseWires = param.GetValue() != DefaultValue;
                    break;
            }
        }

        private void InitParams()
        {
            IsEraseExecuted = false;
            IsEraseDust = false;
            IsEraseWires = false;
        }
    }
}
