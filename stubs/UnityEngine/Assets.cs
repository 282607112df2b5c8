// Stand-in for UnityEngine's asset types that src/ only holds and passes on (no rendering).
namespace UnityEngine
{
    public class Texture : Object { }
    public class Texture2D : Texture { }
    public class Sprite : Object
    {
        public Texture2D texture;
    }
}
