/*
 * Whether importing copies the images or moves them; descriptions are display text.
 */
using System.ComponentModel;

namespace Luminar.DAM.Infrastructure.Enums.Import;

public enum ImportImageActionType
{
    [Description("Copy Images")]
    CopyImages,

    [Description("Move Images")]
    MoveImages
}
