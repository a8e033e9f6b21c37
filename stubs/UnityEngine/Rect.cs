// Stand-in for UnityEngine.Rect: an axis-aligned rectangle value (x, y, width, height).
using System;
using System.Globalization;

namespace UnityEngine
{
    public struct Rect : IEquatable<Rect>
    {
        float m_X, m_Y, m_Width, m_Height;

        public Rect(float x, float y, float width, float height) { m_X = x; m_Y = y; m_Width = width; m_Height = height; }
        public Rect(Vector2 position, Vector2 size) : this(position.x, position.y, size.x, size.y) { }

        public static Rect zero => new Rect(0f, 0f, 0f, 0f);

        public float width { get => m_Width; set => m_Width = value; }
        public float height { get => m_Height; set => m_Height = value; }
        public Vector2 size { get => new Vector2(m_Width, m_Height); set { m_Width = value.x; m_Height = value.y; } }
        public Vector2 min => new Vector2(xMin, yMin);
        public Vector2 max => new Vector2(xMax, yMax);
        /// <summary>
        /// With a negative width or height, these getters return the smaller and larger edge.
        /// Unity's xMin and yMin return the stored x and y, and its xMax and yMax return x plus
        /// width and y plus height.
        /// </summary>
        public float xMin { get => Math.Min(m_X, m_X + m_Width); set { float old = xMax; m_X = value; m_Width = old - m_X; } }
        public float yMin { get => Math.Min(m_Y, m_Y + m_Height); set { float old = yMax; m_Y = value; m_Height = old - m_Y; } }
        public float xMax { get => Math.Max(m_X, m_X + m_Width); set => m_Width = value - m_X; }
        public float yMax { get => Math.Max(m_Y, m_Y + m_Height); set => m_Height = value - m_Y; }


        public static bool operator ==(Rect a, Rect b) => a.m_X == b.m_X && a.m_Y == b.m_Y && a.m_Width == b.m_Width && a.m_Height == b.m_Height;
        public static bool operator !=(Rect a, Rect b) => !(a == b);

        public bool Equals(Rect other) => this == other;
        public override bool Equals(object other) => other is Rect r && Equals(r);
        public override int GetHashCode() => m_X.GetHashCode() ^ (m_Width.GetHashCode() << 2) ^ (m_Y.GetHashCode() >> 2) ^ (m_Height.GetHashCode() >> 1);
        public override string ToString() =>
            string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", m_X, m_Y, m_Width, m_Height);
    }
}
