/*
 * Draws a filled circular sector as a UI mesh: a centre vertex plus rim vertices, fanned into
 * triangles by OnPopulateMesh. The Radius, Degrees, BeginDegrees, Visible and texture setters mark
 * vertices and material dirty only when the value changes, which triggers the rebuild. m_Segment
 * sets how dense the rim is, in vertices per full circle.
 */
using UnityEngine;
using UnityEngine.UI;

public class SectorGraphic : MaskableGraphic
{
    enum Orientation
    {
        CCW,//逆时针
        CW//顺时针
    }
    [SerializeField]
    Orientation m_Orientation;
    //半径
    [SerializeField]
    float m_Radius = 100;
    //角度
    [SerializeField]
    float m_Degrees = 30;
    //平滑度
    [SerializeField]
    int m_Segment = 180;

    [SerializeField]
    float m_BeginDegrees = 0;
    //使用的纹理图片
    Texture m_Texture;
    //表明这个扇形渲染生效
    [SerializeField]
    private bool m_Visible = true;
    #region 初始化参数
    void Start()
    {
    }
    #region 渲染
    /// <summary>
    /// 渲染对象的主纹理
    /// </summary>
    #endregion
    public override Texture mainTexture
    {
        get
        {
            // Without an assigned texture the Graphic's white texture is used, so the sector shows
            // in plain vertex color.
            return m_Texture==null?Graphic.s_WhiteTexture:m_Texture;
        }
    }
    /// <summary>
    /// 属性
    /// </summary>
    public Texture texture
    {
        get
        {
            return m_Texture;
        }
        set
        {
            if (m_Texture == value)
                return;
            m_Texture = value;
            SetVerticesDirty();
            SetMaterialDirty();
        }

    }
    /// <summary>
    /// 半径
    /// </summary>
    public float Radius
    {
        get
        {
            return m_Radius;
        }
        set
        {
            if (m_Radius != value)
            {
                m_Radius = value;
                SetVerticesDirty();
                SetMaterialDirty();
            }
        }
    }



    /// <summary>
    /// 角度
    /// </summary>
    public float Degrees
    {
        get
        {
            return m_Degrees;
        }
        set
        {
            if (m_Degrees != value)
            {
                m_Degrees = value;
                SetVerticesDirty();
                SetMaterialDirty();
            }
        }
    }

    /// <summary>
    /// 起始角度
    /// </summary>
    public float BeginDegrees
    {
        get
        {
            return m_BeginDegrees;
        }
        set
        {
            if (m_BeginDegrees != value)
            {
                m_BeginDegrees = value;
                SetVerticesDirty();
                SetMaterialDirty();
            }
        }
    }



    /// <summary>
    /// 是否渲染
    /// </summary>
    public bool Visible
    {
        get
        {

            return m_Visible;
        }
        set
        {
            if (m_Visible != value)
            {
                m_Visible = value;
                SetVerticesDirty();
                SetMaterialDirty();
            }
        }
    }
    #endregion
    /// <summary>
    /// 设置顶点
    /// </summary>
    /// <param name="vertices">顶点</param>
    /// <param name="uvs">UV坐标</param>
    /// <returns>组合的顶点</returns>
    UIVertex[] GetVbo(Vector2[] vertices, Vector2[] uvs)
    {
        // vertices and uvs must have equal length, no more than four, because the array has four
        // fixed slots.
        UIVertex[] vbo = new UIVertex[4];
        for (int i = 0; i < vertices.Length; i++)
        {
            var vert = UIVertex.simpleVert;
            vert.color = color;
            vert.position = vertices[i];
            vert.uv0 = uvs[i];
            vbo[i] = vert;
        }
        return vbo;
    }

    UIVertex GetVboSingle(Vector2 vertex, Vector2 uv)
    {
        var vert = UIVertex.simpleVert;
        vert.color = color;
        vert.position = vertex;
        vert.uv0 = uv;
        return vert;
    }

    /// <summary>
    /// 画Mesh
    /// </summary>
    /// <param name="vh">网格数据</param>
    protected override void OnPopulateMesh(VertexHelper vh)
    {
        // Clearing first means an invisible sector emits an empty mesh rather than the previous
        // one.
        vh.Clear();
        if (m_Visible == false)
        {
            return;
        }            
        // Every vertex shares uv (0,0), so the whole sector samples one texel of mainTexture
        // tinted by the Graphic color.
        var uv = new Vector2(0.0f, 0.0f);

        vh.AddVert(GetVboSingle(Vector2.zero, uv));
        // Enforces at least 6 segments per circle and stores the clamped value back into the
        // field. k is segments per degree.
        m_Segment = Mathf.Max(6, m_Segment);
        float k = m_Segment / 360f;
        // Example: m_Segment 180 and Degrees 30 give k 0.5 and count 15. Rim vertices sit every 2
        // degrees from BeginDegrees. The last one (i == count) is placed exactly at BeginDegrees +
        // Degrees, so the arc ends at the requested angle whatever the rounding.
        int count = Mathf.RoundToInt(Degrees * k);
        for (int i = 0; i < count + 1; i++)
        {
            float radian = i < count
                ? Mathf.Deg2Rad * (BeginDegrees + i / k)
                : Mathf.Deg2Rad * (BeginDegrees + Degrees);
            if (m_Orientation == Orientation.CW)
            {
                // Negating the angle mirrors the sector across the x axis, so it sweeps clockwise
                // instead of counter-clockwise.
                radian =- radian;
            }
            float c = Mathf.Cos(radian);
            float s = Mathf.Sin(radian);
            Vector2 vertex = new Vector2(Radius * c, Radius * s);
            vh.AddVert(GetVboSingle(vertex, uv));

            if (i > 0)
            {
                // Rim vertex i has mesh index i+1, since index 0 is the centre. So each triangle
                // joins the centre, the previous rim vertex and this one. A count of n gives n
                // triangles, and a count of 0 draws nothing.
                vh.AddTriangle(0, i, i + 1);
            }
        }
    }


}
