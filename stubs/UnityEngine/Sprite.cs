// Stand-in for UnityEngine.Sprite: a rectangle of a texture; nothing is drawn.

namespace UnityEngine
{
    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public float pixelsPerUnit { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            Create(texture, rect, pivot, 100f, 0u, SpriteMeshType.Tight);

        /// <summary>
        /// extrude and meshType are ignored; Unity uses them to build the mesh.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType)
        {
            if (texture == null) return null;
            return new Sprite
            {
                texture = texture,
                rect = rect,
                pixelsPerUnit = pixelsPerUnit,
                name = texture.name,
            };
        }
    }
}
