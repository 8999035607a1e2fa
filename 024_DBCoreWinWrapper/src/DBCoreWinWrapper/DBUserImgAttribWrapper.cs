/*
 * Exposes one image's user attributes as typed properties that read and write straight through to
 * a UserAttributesRow. GetValue and SetValue convert each column to and from a long, which is the
 * value the query clauses carry. GetClause pairs a column with its current value for an equality
 * match, while SelectMin and SelectMax carry only the column. ImageId is held beside the row, not
 * in it.
 */
using DBCoreWinWrapper.Catalog;

namespace DBCoreWinWrapper
{
    /// <summary>
    /// The user attributes of one image (trash, flag, colour label, rating, edit and virtual copy
    /// marks), over the image record's row.
    /// </summary>
    public class DBUserImgAttribWrapper : IDBUserImgAttribWrapper
    {
        /// <summary>
        /// Neither argument is checked; a null row makes every attribute accessor throw.
        /// </summary>
        public DBUserImgAttribWrapper(UserAttributesRow row, long imageId)
        {
            Row = row;
            ImageId = imageId;
        }

        public UserAttributesRow Row { get; }

        /// <summary>
        /// Each accessor reads or writes Row directly, and nothing is cached here.
        /// </summary>
        public bool Trash { get => Row.Trash; set => Row.Trash = value; }
        public int Marker { get => Row.Marker; set => Row.Marker = value; }
        public int Color { get => Row.Color; set => Row.Color = value; }
        public int Rating { get => Row.Rating; set => Row.Rating = value; }
        public long EditDate { get => Row.EditDate; set => Row.EditDate = value; }
        public long TrashedDate { get => Row.TrashedDate; set => Row.TrashedDate = value; }
        public bool Opened { get => Row.Opened; set => Row.Opened = value; }
        public bool IsLost { get => Row.IsLost; set => Row.IsLost = value; }
        public int TutorialId { get => Row.TutorialId; set => Row.TutorialId = value; }
        public int SmartSearchIndexed { get => Row.SmartSearchIndexed; set => Row.SmartSearchIndexed = value; }
        public int VirtualCopyIndex { get => Row.VirtualCopyIndex; set => Row.VirtualCopyIndex = value; }
        public bool IsVirtualCopy { get => Row.IsVirtualCopy; set => Row.IsVirtualCopy = value; }
        /// <summary>
        /// MarkedToDelete and OriginalPath have no case in GetValue or SetValue.
        /// </summary>
        public bool MarkedToDelete { get => Row.MarkedToDelete; set => Row.MarkedToDelete = value; }
        public long VirtualCopyDate { get => Row.VirtualCopyDate; set => Row.VirtualCopyDate = value; }
        /// <summary>
        /// Set once by the constructor; it is not part of Row and cannot be reached through
        /// GetValue or SetValue.
        /// </summary>
        public long ImageId { get; }
        public string OriginalPath { get => Row.OriginalPath; set => Row.OriginalPath = value; }

        public DBClauseWrapper GetClause(UserAttributeColumnNameEnum columnName)
        {
            // Example: with Rating 4, GetClause(Rating) gives an Equal clause on Rating with value
            // 4; flag columns give 0 or 1.
            return new DBClauseWrapper(columnName, DBClauseWrapper.ClauseKind.Equal, GetValue(columnName));
        }

        public DBClauseWrapper SelectMin(UserAttributeColumnNameEnum columnNameEnum)
        {
            // Carries a null value, unlike GetClause; only the column and the kind matter.
            return new DBClauseWrapper(columnNameEnum, DBClauseWrapper.ClauseKind.Min, null);
        }

        public DBClauseWrapper SelectMax(UserAttributeColumnNameEnum columnNameEnum)
        {
            return new DBClauseWrapper(columnNameEnum, DBClauseWrapper.ClauseKind.Max, null);
        }

        /// <summary>
        /// The stand-in store keeps no native record, so no pointer is given.
        /// </summary>
        public unsafe void GetDBAttribPtr(ref dbcore.DBAttributeBase* dest)
        {
            dest = null;
        }

        /// <summary>
        /// The value of one column, as a number (flags as 0 or 1).
        /// </summary>
        public long GetValue(UserAttributeColumnNameEnum column)
        {
            // Any column not matched above, VirtualCopyDate included, reads VirtualCopyDate.
            return column switch
            {
                UserAttributeColumnNameEnum.Trash => Trash ? 1 : 0,
                UserAttributeColumnNameEnum.Marker => Marker,
                UserAttributeColumnNameEnum.Color => Color,
                UserAttributeColumnNameEnum.Rating => Rating,
                UserAttributeColumnNameEnum.EditDate => EditDate,
                UserAttributeColumnNameEnum.Opened => Opened ? 1 : 0,
                UserAttributeColumnNameEnum.TrashedDate => TrashedDate,
                UserAttributeColumnNameEnum.Lost => IsLost ? 1 : 0,
                UserAttributeColumnNameEnum.Tutorial => TutorialId,
                UserAttributeColumnNameEnum.SmartSearchIndexed => SmartSearchIndexed,
                UserAttributeColumnNameEnum.VirtualCopyNumber => VirtualCopyIndex,
                UserAttributeColumnNameEnum.IsVirtualCopy => IsVirtualCopy ? 1 : 0,
                _ => VirtualCopyDate,
            };
        }

        /// <summary>
        /// Sets one column from a number (flags from 0 or 1).
        /// </summary>
        public void SetValue(UserAttributeColumnNameEnum column, long value)
        {
            // Int columns keep the low 32 bits under the default unchecked cast, so 4294967301
            // stores 5. Any nonzero flag value, for example -1, sets true and reads back as 1.
            switch (column)
            {
                case UserAttributeColumnNameEnum.Trash: Trash = value != 0; break;
                case UserAttributeColumnNameEnum.Marker: Marker = (int)value; break;
                case UserAttributeColumnNameEnum.Color: Color = (int)value; break;
                case UserAttributeColumnNameEnum.Rating: Rating = (int)value; break;
                case UserAttributeColumnNameEnum.EditDate: EditDate = value; break;
                case UserAttributeColumnNameEnum.Opened: Opened = value != 0; break;
                case UserAttributeColumnNameEnum.TrashedDate: TrashedDate = value; break;
                case UserAttributeColumnNameEnum.Lost: IsLost = value != 0; break;
                case UserAttributeColumnNameEnum.Tutorial: TutorialId = (int)value; break;
                case UserAttributeColumnNameEnum.SmartSearchIndexed: SmartSearchIndexed = (int)value; break;
                case UserAttributeColumnNameEnum.VirtualCopyNumber: VirtualCopyIndex = (int)value; break;
                case UserAttributeColumnNameEnum.IsVirtualCopy: IsVirtualCopy = value != 0; break;
                // Unmatched columns write VirtualCopyDate, mirroring GetValue.
                default: VirtualCopyDate = value; break;
            }
        }
    }
}
