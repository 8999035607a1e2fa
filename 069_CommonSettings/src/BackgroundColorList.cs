using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace Common.Settings
{
    /// <summary>
    /// The background colours an image view offers behind the image, each under its name as the
    /// given translation gives it.
    /// </summary>
    public class BackgroundColorList : List<KeyValuePair<string, SolidColorBrush>>
    {
        public BackgroundColorList(Func<string, string> translate)
        {
            Add(translate("Black"), Colors.Black);
            Add(translate("Dark Gray"), Color.FromRgb(0x33, 0x33, 0x33));
            Add(translate("Gray"), Color.FromRgb(0x80, 0x80, 0x80));
            Add(translate("White"), Colors.White);
        }

        private void Add(string name, Color color)
        {
            Add(new KeyValuePair<string, SolidColorBrush>(name, new SolidColorBrush(color)));
        }
    }
}
