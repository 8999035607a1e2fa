/*
 * Whether an image belongs to a raw and JPG pair, and if so, which side.
 */
namespace Luminar.DAM.Infrastructure.Enums;

public enum RawJpgType
{
    NotBound,
    Raw,
    Jpg
}
