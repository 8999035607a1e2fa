// Stand-in for Prism (not served by any registry here). Some files import Prism.Ioc and Prism.Regions
// and call nothing in them; these declarations only give the namespaces a type, with no members.
namespace Prism.Ioc
{
    public interface IContainerProvider
    {
    }
}

namespace Prism.Regions
{
    public interface IRegionManager
    {
    }
}
