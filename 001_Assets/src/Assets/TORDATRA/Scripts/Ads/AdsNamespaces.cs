// The kit's ads namespaces, imported by SROptions. None of the ads code that Spinny Gun uses belongs to them:
// AdsManager is reached by its callers through TORDATRA.TelbetorStarterKit alone, and the ad network is a plugin.
namespace TORDATRA.TelbetorStarterKit.Ads
{
}

namespace TORDATRA.TelbetorStarterKit.Ads.Shared
{
}
