/*
 * Accepts a proposed template name only if it passes HasText and is at most 99 characters long.
 */
using Common.Infrastructure.Common.Extensions;

namespace Luminar5.Core.Templates.Helpers
{
    public static class TemplatesHelper
    {
        public static bool ValidateName(string newName) =>
            newName.HasText() && (newName.Length > 0) && (newName.Length < 100);
    }
}
