/*
 * Pairs an On/Off choice with a display string. The constructor stores both as given, and either
 * can be reassigned later.
 */
using Luminar.DAM.PreferencesDialog.DataModels;

namespace Luminar.DAM.PreferencesDialog.ViewModels
{
    public class Switcher
    {

        public Switcher(SwitcherEnum key, string value)
        {
            Key = key;
            Value = value;
        }
        public SwitcherEnum Key { get; set; }
        public string Value { get; set; }
    }
}
