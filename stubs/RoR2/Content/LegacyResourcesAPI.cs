// Stand-in for RoR2.LegacyResourcesAPI: assets by their old resources path, from the stand-in's catalogue
// (an unknown path gives null).
namespace RoR2
{
    public static class LegacyResourcesAPI
    {
        public static T Load<T>(string path) where T : UnityEngine.Object => StandIn.Catalogue.Load(path) as T;
    }
}
