// Stand-in for R2API.ScriptableObjects: src/ only imports the namespace; it holds R2API's serializable
// content pack, a pack kept as an asset.
using RoR2.ContentManagement;
using UnityEngine;

namespace R2API.ScriptableObjects
{
    public class R2APISerializableContentPack : ScriptableObject
    {
        public ContentPack contentPack = new ContentPack();
        public ContentPack GetOrCreateContentPack() => contentPack;
    }
}
