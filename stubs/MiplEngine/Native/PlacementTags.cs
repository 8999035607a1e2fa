// Stand-in for the native engine: the placement-new tag types of its allocators, one namespace each.

namespace Anchors
{
    public struct __clr_placement_new_t { }
}

namespace Batches
{
    public struct __clr_placement_new_t { }
}

namespace Bitmaps
{
    public struct __clr_placement_new_t { }
}

namespace Blocks
{
    public struct __clr_placement_new_t { }
}

namespace Bounds
{
    public struct __clr_placement_new_t { }
}

namespace Buffers
{
    public struct __clr_placement_new_t { }
}

namespace Caches
{
    public struct __clr_placement_new_t { }
}

namespace Cells
{
    public struct __clr_placement_new_t { }
}

namespace Contexts
{
    public struct __clr_placement_new_t { }
}

namespace Cursors
{
    public struct __clr_placement_new_t { }
}

namespace Edges
{
    public struct __clr_placement_new_t { }
}

namespace Graphs
{
    public struct __clr_placement_new_t { }
}

namespace Grids
{
    public struct __clr_placement_new_t { }
}

namespace Lanes
{
    public struct __clr_placement_new_t { }
}

namespace Markers
{
    public struct __clr_placement_new_t { }
}

namespace Nodes
{
    public struct __clr_placement_new_t { }
}

namespace Offsets
{
    public struct __clr_placement_new_t { }
}

namespace Pages
{
    public struct __clr_placement_new_t { }
}

namespace Paths
{
    public struct __clr_placement_new_t { }
}

namespace Queues
{
    public struct __clr_placement_new_t { }
}

namespace Ranges
{
    public struct __clr_placement_new_t { }
}

namespace Regions
{
    public struct __clr_placement_new_t { }
}

namespace Rings
{
    public struct __clr_placement_new_t { }
}

namespace Rows
{
    public struct __clr_placement_new_t { }
}

namespace Sentinels
{
    public struct __clr_placement_new_t { }
}

namespace Slots
{
    public struct __clr_placement_new_t { }
}

namespace Snapshots
{
    public struct __clr_placement_new_t { }
}

namespace Stacks
{
    public struct __clr_placement_new_t { }
}

namespace Streams
{
    public struct __clr_placement_new_t { }
}

namespace Tokens
{
    public struct __clr_placement_new_t { }
}

namespace Vectors
{
    public struct __clr_placement_new_t { }
}

namespace Volumes
{
    public struct __clr_placement_new_t { }
}

namespace bv
{
    public struct __clr_placement_new_t { }
}

namespace bw
{
    public struct __clr_placement_new_t { }
}

namespace cc
{
    public struct __clr_placement_new_t { }
}

namespace cf
{
    public struct __clr_placement_new_t { }
}
