/*
 * Draws camera-facing square debug dots through one shared dynamic mesh. Callers use the static
 * DrawDot, which writes four vertices and six indices per dot into arrays sized once in Start from
 * MaxDotCount. Update then uploads the dots gathered so far and resets the count, so each dot
 * lasts for one upload. DebugLine only holds start and end points, colors, widths and a duration.
 */
using UnityEngine;

public struct DebugLine
{
    public Vector3 startWorld;
    public Vector3 endWorld;
    public Color startColor;
    public Color endColor;
    public float startWidthPx;
    public float endWidthPx;
    public float duration;

    public DebugLine(int i = 0)
    {
        startWorld = Vector3.zero;
        endWorld = Vector3.zero;
        startColor = Color.white;
        endColor = Color.white;
        startWidthPx = 2.0f;
        endWidthPx = 2.0f;
        duration = 0.0f;
    }

    public DebugLine(Vector3 _startWorld, Vector3 _endWorld)
    {
        startWorld = _startWorld;
        endWorld = _endWorld;
        startColor = Color.white;
        endColor = Color.white;
        startWidthPx = 2.0f;
        endWidthPx = 2.0f;
        duration = 0.0f;
    }

    public DebugLine(Vector3 _startWorld, Vector3 _endWorld, Color color, float widthPx)
    {
        startWorld = _startWorld;
        endWorld = _endWorld;
        startColor = color;
        endColor = color;
        startWidthPx = widthPx;
        endWidthPx = widthPx;
        duration = 0.0f;
    }

    /// <summary>
    /// The single widthPx is used for both ends, and the duration defaults to 0.
    /// </summary>
    public DebugLine(Vector3 _startWorld, Vector3 _endWorld, Color _startColor, Color _endColor, float widthPx, float _duration = 0.0f)
    {
        startWorld = _startWorld;
        endWorld = _endWorld;
        startColor = _startColor;
        endColor = _endColor;
        startWidthPx = widthPx;
        endWidthPx = widthPx;
        duration = _duration;
    }
}

public class DebugDots : MonoBehaviour
{
    const int VertexCountPerDot = 4;
    const int IndexCountPerDot = 6;
    /// <summary>
    /// Start uses this to fix the array sizes. Dots beyond this count within one upload are
    /// dropped.
    /// </summary>
    public int MaxDotCount;
    int m_dotCount = 0;

    Vector3[] m_pos;
    Color[] m_color;
    Vector2[] m_uv;
    int[] m_index;

    static DebugDots s_instance = null;

    public static void DrawDot(Vector3 centerWorld, Color color, float sizeScreenPx)
    {
        // Calls made before Start has set the instance are ignored.
        if (s_instance == null) return;

        s_instance.DrawDotImmediate(centerWorld, color, sizeScreenPx);
    }

    /// <summary>
    /// sizeWorld is the edge length in world units. With 2, each corner sits one unit along plus or
    /// minus camera right and one unit along plus or minus camera up from the center.
    /// </summary>
    void DrawDotImmediate(Vector3 centerWorld, Color color, float sizeWorld)
    {
        if (m_dotCount >= MaxDotCount) return;

        // Switches the object back on after Update turned it off in a frame with no dots.
        gameObject.SetActive(true);

        Vector3 up_face = Camera.main.transform.up;
        Vector3 right_face = Camera.main.transform.right;

        Vector3 down_face = -up_face;
        Vector3 left_face = -right_face;

        m_pos[m_dotCount * VertexCountPerDot + 0] = centerWorld + (left_face + up_face) * sizeWorld * 0.5f;
        m_pos[m_dotCount * VertexCountPerDot + 1] = centerWorld + (right_face + up_face) * sizeWorld * 0.5f;
        m_pos[m_dotCount * VertexCountPerDot + 2] = centerWorld + (left_face + down_face) * sizeWorld * 0.5f;
        m_pos[m_dotCount * VertexCountPerDot + 3] = centerWorld + (right_face + down_face) * sizeWorld * 0.5f;

        m_color[m_dotCount * VertexCountPerDot + 0] = color;
        m_color[m_dotCount * VertexCountPerDot + 1] = color;
        m_color[m_dotCount * VertexCountPerDot + 2] = color;
        m_color[m_dotCount * VertexCountPerDot + 3] = color;

        m_uv[m_dotCount * VertexCountPerDot + 0] = new Vector2(0.0f, 0.0f);
        m_uv[m_dotCount * VertexCountPerDot + 1] = new Vector2(1.0f, 0.0f);
        m_uv[m_dotCount * VertexCountPerDot + 2] = new Vector2(0.0f, 1.0f);
        m_uv[m_dotCount * VertexCountPerDot + 3] = new Vector2(1.0f, 1.0f);

        // Two triangles per quad, 0-1-2 and 1-3-2, clockwise as the camera sees them, over the
        // four corners added above.
        m_index[m_dotCount * IndexCountPerDot + 0] = m_dotCount * VertexCountPerDot;
        // For dot 3, the six entries at 18..23 are 12, 13, 14, 13, 15, 14.
        m_index[m_dotCount * IndexCountPerDot + 1] = m_dotCount * VertexCountPerDot + 1;
        m_index[m_dotCount * IndexCountPerDot + 2] = m_dotCount * VertexCountPerDot + 2;
        m_index[m_dotCount * IndexCountPerDot + 3] = m_dotCount * VertexCountPerDot + 1;
        m_index[m_dotCount * IndexCountPerDot + 4] = m_dotCount * VertexCountPerDot + 3;
        m_index[m_dotCount * IndexCountPerDot + 5] = m_dotCount * VertexCountPerDot + 2;

        m_dotCount += 1;
    }

    Mesh mesh
    {
        get
        {
            MeshFilter filter = GetComponent<MeshFilter>();
            if (filter == null)
            {
                return null;
            }
            return filter.sharedMesh;
        }
        set
        {
            MeshFilter filter = GetComponent<MeshFilter>();
            if (filter == null)
            {
                return;
            }
            filter.sharedMesh = value;
        }
    }

    void Start()
    {
        s_instance = this;

        if (GetComponent<MeshFilter>() == null)
        {
            gameObject.AddComponent<MeshFilter>();
        }

        MeshRenderer meshRenderer = GetComponent<MeshRenderer>();
        if (meshRenderer == null)
        {
            meshRenderer = gameObject.AddComponent<MeshRenderer>();
        }

        // 4000 is Unity's Overlay queue, so the dots render after the standard opaque and
        // transparent queues.
        meshRenderer.material.renderQueue = 4000;

        m_pos = new Vector3[MaxDotCount * VertexCountPerDot];
        m_color = new Color[MaxDotCount * VertexCountPerDot];
        m_uv = new Vector2[MaxDotCount * VertexCountPerDot];
        m_index = new int[MaxDotCount * IndexCountPerDot];
        mesh = new Mesh();

        // Marks the mesh for frequent updates, since Update rewrites it every frame.
        mesh.MarkDynamic();
    }

    private void Update()
    {

        if (m_dotCount == 0)
        {
            gameObject.SetActive(false);
        }

        // Only the first m_dotCount quads are referenced. Vertices left over from earlier frames
        // stay in the uploaded arrays, but no triangle uses them.
        int indexCount = m_dotCount * IndexCountPerDot;
        int[] indices = new int[indexCount];

        System.Array.Copy(m_index, 0, indices, 0, indexCount);

        mesh.Clear();
        mesh.vertices = m_pos;
        mesh.colors = m_color;
        mesh.uv = m_uv;
        mesh.triangles = indices;

        // Dots added after this point in the frame go into the next upload.
        m_dotCount = 0;
    }
}
