// Stand-in for the PListNet property-list library: the formats a list is written in.
namespace PListNet
{
    public enum PListFormat
    {
        Binary,
        Xml
    }
}
