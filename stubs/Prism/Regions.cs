// Stand-in for Prism (not served here): the suite only injects or resolves the region manager and calls nothing on it.
namespace Prism.Regions
{
    public interface IRegionManager
    {
    }

    public class RegionManager : IRegionManager
    {
    }
}
