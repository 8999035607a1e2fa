using System;

namespace DBCoreWinWrapper
{
    /// <summary>
    /// The query of a smart filter: which of the catalogue's images it selects.
    /// </summary>
    public class DBImageSelectWrapper
    {
        private readonly Func<IDBImageWrapper, bool> _condition;

        public DBImageSelectWrapper(Func<IDBImageWrapper, bool> condition)
        {
            _condition = condition ?? throw new ArgumentNullException(nameof(condition));
        }

        public bool IsMatch(IDBImageWrapper image)
        {
            return image != null && _condition(image);
        }
    }
}
