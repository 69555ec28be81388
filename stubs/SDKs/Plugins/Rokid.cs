// Stand-in for the Rokid UXR SDK: the code only imports Rokid.UXR.Service, so the namespace holds a marker.
namespace Rokid.UXR.Service
{
    internal static class Marker
    {
    }
}
