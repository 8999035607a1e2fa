using System;

namespace Common.Infrastructure.Attributes
{
    /// <summary>
    /// The keyboard shortcut of the tool a member names: its key and its modifier key.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ShortcutAttribute : Attribute
    {
        public ShortcutAttribute(string key, string modifier = null)
        {
            Key = key;
            Modifier = modifier;
        }

        public string Key { get; }

        public string Modifier { get; }
    }
}
