/*
 * Orders texture category names: "Custom", "Purchased Skies" and "X Membership Skies" come first
 * in that order, ahead of all other names. Other names sort case-insensitively using the invariant
 * culture; for example, Compare("Purchased Skies", "Abstract") returns -1.
 */
using System;
using System.Collections.Generic;

namespace Luminar4.Filters.ViewModels.Textures
{
    internal class TextureCategoryComparer : IComparer<string>
    {
        private readonly List<string> _textureCategoryOrder = new List<string>()
        {
            "Custom", "Purchased Skies", "X Membership Skies"
        };

        public int Compare(string x, string y)
        {
            var result = _textureCategoryOrder.IndexOf(x);
            var other = _textureCategoryOrder.IndexOf(y);

            // IndexOf gives -1 for any name outside the list, so these tests pick which names have
            // a fixed position.
            if (result != -1 && other != -1)
            {
                return result.CompareTo(other);
            }

            if (result != -1)
            {
                return -1;
            }

            if (other != -1)
            {
                return 1;
            }

            return string.Compare(x, y, StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
