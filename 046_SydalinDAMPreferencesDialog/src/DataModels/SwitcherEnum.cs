/*
 * On/Off choices whose Description attributes hold their display text.
 */
using System.ComponentModel;

namespace Luminar.DAM.PreferencesDialog.DataModels
{
    public enum SwitcherEnum
    {
        [Description("On")]
        On = 0,
        [Description("Off")]
        Off = 1

    }
}
