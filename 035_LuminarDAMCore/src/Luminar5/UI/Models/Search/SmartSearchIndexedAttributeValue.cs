using DBCoreWinWrapper;

namespace Luminar5.UI.Models.Search
{
    /// <summary>
    /// The version of the smart search an image was indexed by, as a column value of its user
    /// attributes; 0 for an image not indexed.
    /// </summary>
    public class SmartSearchIndexedAttributeValue : IAttributeValue<int>
    {
        public SmartSearchIndexedAttributeValue(int value)
        {
            Value = value;
        }

        public UserAttributeColumnNameEnum ColumnName => UserAttributeColumnNameEnum.SmartSearchIndexed;

        public int Value { get; set; }

        public unsafe dbcore.TVariant* GetTVariantValue(dbcore.TVariant* dest)
        {
            dest->_Type = dbcore.TVariant.Kind.Integer;
            dest->_Val._Integer = Value;
            return dest;
        }
    }
}
