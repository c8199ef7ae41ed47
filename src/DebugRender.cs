/*
 * Collects world-space debug lines from static calls and renders them as camera-facing quads in
 * one dynamic mesh on this object. Every DrawLine overload routes to the single instance set in
 * Start. Lines with a positive duration are stored and redrawn with fading alpha on each Update;
 * others are written straight into the vertex, color and index buffers. Update uploads the lines
 * gathered since its last run to the mesh and resets the count, so an untimed line lasts until the
 * next Update. The object deactivates itself when an Update finds no lines, and the next draw call
 * reactivates it.
 */
using System.Collections.Generic;
using UnityEngine;

public class DebugRender : MonoBehaviour
{
	/// <summary>
	/// Capacity of the buffers, read once in Start. Lines beyond it within one update are dropped,
	/// and changing it later does not resize the arrays.
	/// </summary>
	public int MaxLineCount;

	const int VertexCountPerLine = 4;
	const int IndexCountPerLine = 6;
	/// <summary>
	/// Number of lines written since the last Update, which is also the next free slot: line n owns
	/// vertices 4n to 4n+3 and indices 6n to 6n+5.
	/// </summary>
	public int m_lineCount;

	/// <summary>
	/// Per-vertex buffers sized for MaxLineCount lines. Slots above the current count keep stale
	/// data that no index refers to.
	/// </summary>
	Vector3[] m_pos;
	Color[] m_color;
	int[] m_index;

	/// <summary>
	/// A timed line: its endpoints, colors and widths, plus the Time.time span over which Update
	/// redraws it with fading alpha.
	/// </summary>
	struct PersistantLine
	{
		public Vector3 startWorld, endWorld;
		public Color startColor, endColor;
		public float startWidthScreenPx, endWidthScreenPx;
		public float startTime, endTime;
	}
	List<PersistantLine> m_persistantLines;

	/// <summary>
	/// Set in Start. The static DrawLine overloads do nothing while it is null.
	/// </summary>
	static DebugRender s_instance;

	/// <summary>
	/// Converts a screen length into a world length at the depth of posWorld. It offsets the screen
	/// position by sizeScreenPx along x and along y, projects both back at the same screen depth,
	/// and averages the two world distances, so under a perspective camera the result grows with
	/// distance.
	/// </summary>
	public static float PixelSizeInWorld(Vector3 posWorld, float sizeScreenPx)
	{
		var posScreen = Camera.main.WorldToScreenPoint(posWorld);

		var px = posScreen + new Vector3(sizeScreenPx, 0f, 0f);
		var py = posScreen + new Vector3(0f, sizeScreenPx, 0f);

		var pxWorld = Camera.main.ScreenToWorldPoint(px);
		var pyWorld = Camera.main.ScreenToWorldPoint(py);

		var tx = (pxWorld - posWorld).magnitude;
		var ty = (pyWorld - posWorld).magnitude;

		return (tx + ty) / 2f;
	}

	/// <summary>
	/// Sets the circle's plane perpendicular to the direction from the main camera to the center,
	/// so the circle faces the viewer.
	/// </summary>
	public static void DrawCircle(Vector3 center, float size, Color color, float widthPx = 2, float segmentCount = 20, float duration = 0f)
	{
		var cameraPos = Camera.main.transform.position;
		var axis = (center - cameraPos).normalized;
		DrawCircleEx(center, axis, size, color, widthPx, segmentCount, duration);
	}

	/// <summary>
	/// Builds two unit axes perpendicular to axis from the camera's right vector, then steps around
	/// a circle of radius size/2, drawing each chord from the previous arm point to the next. The
	/// first chord starts at axisZ times the radius. An axis parallel to the camera's right gives
	/// zero axes and a collapsed circle.
	/// </summary>
	public static void DrawCircleEx(Vector3 center, Vector3 axis,
		float size, Color color, float widthPx = 2, float segmentCount = 20, float duration = 0f)
	{
		var cameraRightWorld = Camera.main.transform.right;
		var axisY = axis;
		var axisX = Vector3.Cross(axisY, cameraRightWorld).normalized;
		var axisZ = Vector3.Cross(axisY, axisX).normalized;

		var r = size * 0.5f;
		var lastPosArm = axisZ * r;
		for (var i = 1.0f; i <= segmentCount; i++)
		{
			var angleRad = i / (segmentCount - 1) * Mathf.PI * 2f;
			var cos = Mathf.Cos(angleRad);
			var sin = Mathf.Sin(angleRad);

			var posArm = (axisZ * cos + axisX * sin) * r;

			var p0 = center + lastPosArm;
			var p1 = center + posArm;
			lastPosArm = posArm;

			DebugRender.DrawLine(p0, p1, color, widthPx, duration);
		}
	}

	/// <summary>
	/// Draws the twelve edges of a box from eight corners: 0-1-3-2 and 4-5-7-6 form two faces, and
	/// each corner i joins corner i+4.
	/// </summary>
	static void DrawBounds(ref Vector3[] c, Color color)
	{
		DebugRender.DrawLine(c[0], c[1], color, 2f);
		DebugRender.DrawLine(c[1], c[3], color, 2f);
		DebugRender.DrawLine(c[3], c[2], color, 2f);
		DebugRender.DrawLine(c[2], c[0], color, 2f);

		DebugRender.DrawLine(c[4], c[5], color, 2f);
		DebugRender.DrawLine(c[5], c[7], color, 2f);
		DebugRender.DrawLine(c[7], c[6], color, 2f);
		DebugRender.DrawLine(c[6], c[4], color, 2f);

		DebugRender.DrawLine(c[0], c[4], color, 2f);
		DebugRender.DrawLine(c[1], c[5], color, 2f);
		DebugRender.DrawLine(c[2], c[6], color, 2f);
		DebugRender.DrawLine(c[3], c[7], color, 2f);
	}

	/// <summary>
	/// Draws the transform's right, up and forward directions as red, green and blue lines at the
	/// default one-pixel width.
	/// </summary>
	public static void DrawTransform(Transform transform)
	{
		DebugRender.DrawLine(transform.position, transform.position + transform.right, Color.red, Color.red);
		DebugRender.DrawLine(transform.position, transform.position + transform.up, Color.green, Color.green);
		DebugRender.DrawLine(transform.position, transform.position + transform.forward, Color.blue, Color.blue);
	}

	/// <summary>
	/// Draws three axis-aligned segments of world length size that cross at point. The pixel width
	/// is size times 100, so size 0.05 gives 5 px.
	/// </summary>
	public static void DrawPoint(Vector3 point, Color color, float size, float duration = 0f)
	{
		var widthPx = size * 100f;
		DrawLine(point - Vector3.right * size * 0.5f, point + Vector3.right * size * 0.5f, color, color, widthPx, duration);
		DrawLine(point - Vector3.up * size * 0.5f, point + Vector3.up * size * 0.5f, color, color, widthPx, duration);
		DrawLine(point - Vector3.forward * size * 0.5f, point + Vector3.forward * size * 0.5f, color, color, widthPx, duration);
	}

	/// <summary>
	/// Uses one color and one width for the whole line. The instance stores the line when duration
	/// is positive.
	/// </summary>
	public static void DrawLine(Vector3 startWorld, Vector3 endWorld, Color color, float widthScreenPx = 1f, float duration = 0f)
	{
		if (s_instance == null)
		{
			return;
		}

		s_instance.DrawLineExDurable(startWorld, endWorld, color, color, widthScreenPx, widthScreenPx, duration);
	}

	/// <summary>
	/// Takes separate end colors but one width for both ends.
	/// </summary>
	public static void DrawLine(Vector3 startWorld, Vector3 endWorld, Color startColor, Color endColor, float widthScreenPx = 1f, float duration = 0f)
	{
		if (s_instance == null)
		{
			return;
		}

		s_instance.DrawLineExDurable(startWorld, endWorld, startColor, endColor, widthScreenPx, widthScreenPx, duration);
	}

	/// <summary>
	/// Copies every field of the DebugLine, which allows different widths at the two ends.
	/// </summary>
	public static void DrawLine(DebugLine line)
	{
		if (s_instance == null)
		{
			return;
		}

		s_instance.DrawLineExDurable(line.startWorld, line.endWorld, line.startColor, line.endColor, line.startWidthPx, line.endWidthPx, line.duration);
	}

	/// <summary>
	/// Reactivates the object so Update runs again, then either records a timed line stamped with
	/// Time.time or writes the line into this update's buffers.
	/// </summary>
	void DrawLineExDurable(Vector3 startWorld, Vector3 endWorld, Color startColor, Color endColor, float startWidthScreenPx, float endWidthScreenPx, float duration)
	{
		gameObject.SetActive(true);

		// A duration of zero or less means the line is drawn once.
		if (duration > 0f)
		{
			var l = new PersistantLine();
			l.startWorld = startWorld;
			l.endWorld = endWorld;
			l.startColor = startColor;
			l.endColor = endColor;
			l.startWidthScreenPx = startWidthScreenPx;
			l.endWidthScreenPx = endWidthScreenPx;
			l.startTime = Time.time;
			l.endTime = l.startTime + duration;
			m_persistantLines.Add(l);
			return;
		}

		DrawLineExImmediate(startWorld, endWorld, startColor, endColor, startWidthScreenPx, endWidthScreenPx);
	}

	/// <summary>
	/// Writes one line as a quad into the shared buffers. The line is dropped when the buffers are
	/// full or there is no main camera.
	/// </summary>
	void DrawLineExImmediate(Vector3 startWorld, Vector3 endWorld, Color startColor, Color endColor, float startWidthScreenPx, float endWidthScreenPx)
	{
		gameObject.SetActive(true);

		if (m_lineCount >= MaxLineCount)
		{
			return;
		}

		if (Camera.main == null)
		{
			return;
		}

		var centerWorld = (startWorld + endWorld) / 2f;
		var cameraWorld = Camera.main.transform.position;

		// b points from the camera to the line's midpoint and c runs along the line. Their cross
		// product gives a width direction perpendicular to both, so the quad faces the camera. up
		// lies in the view plane, close to the line direction.
		var b = (centerWorld - cameraWorld).normalized;
		var c = (endWorld - startWorld).normalized;

		var right = Vector3.Cross(b, c).normalized;
		var left = -right;
		var up = Vector3.Cross(right, b).normalized;

		// Each end converts its pixel width at its own depth, so both ends keep their requested
		// screen width.
		var startRadius = PixelSizeInWorld(startWorld, startWidthScreenPx);
		var endRadius = PixelSizeInWorld(endWorld, endWidthScreenPx);

		// Vertices 0 and 1 sit at the start and vertices 2 and 3 at the end. The up term pushes
		// each pair half a width past its endpoint.
		m_pos[m_lineCount * VertexCountPerLine + 0] = startWorld + (right - up) * startRadius * 0.5f;
		m_pos[m_lineCount * VertexCountPerLine + 1] = startWorld + (left - up) * startRadius * 0.5f;
		m_pos[m_lineCount * VertexCountPerLine + 2] = endWorld + (right + up) * endRadius * 0.5f;
		m_pos[m_lineCount * VertexCountPerLine + 3] = endWorld + (left + up) * endRadius * 0.5f;

		m_color[m_lineCount * VertexCountPerLine + 0] = startColor;
		m_color[m_lineCount * VertexCountPerLine + 1] = startColor;
		m_color[m_lineCount * VertexCountPerLine + 2] = endColor;
		m_color[m_lineCount * VertexCountPerLine + 3] = endColor;

		m_index[m_lineCount * IndexCountPerLine + 0] = m_lineCount * VertexCountPerLine + 0;
		m_index[m_lineCount * IndexCountPerLine + 1] = m_lineCount * VertexCountPerLine + 2;
		m_index[m_lineCount * IndexCountPerLine + 2] = m_lineCount * VertexCountPerLine + 1;

		m_index[m_lineCount * IndexCountPerLine + 3] = m_lineCount * VertexCountPerLine + 1;
		m_index[m_lineCount * IndexCountPerLine + 4] = m_lineCount * VertexCountPerLine + 2;
		m_index[m_lineCount * IndexCountPerLine + 5] = m_lineCount * VertexCountPerLine + 3;

		m_lineCount++;
	}

	/// <summary>
	/// Uses the Gizmos API when the call stack shows it is inside an OnDrawGizmos callback;
	/// otherwise it falls back to a 5 px debug line.
	/// </summary>
	static public void DrawGizmoLine(Vector3 from, Vector3 to, Color color)
	{
		var inOnDrawGizmos = System.Environment.StackTrace.Contains("OnDrawGizmos");
		if (inOnDrawGizmos)
		{
			Gizmos.color = color;
			Gizmos.DrawLine(from, to);
		}
		else
		{
			const float size = 5f;
			DrawLine(from, to, color, size);
		}
	}

	/// <summary>
	/// Reads and writes the shared mesh of this object's MeshFilter, and does nothing when there is
	/// no MeshFilter.
	/// </summary>
	Mesh mesh
	{
		get
		{
			var f = GetComponent<MeshFilter>();
			if (f == null)
			{
				return null;
			}
			return f.sharedMesh;
		}
		set
		{
			var f = GetComponent<MeshFilter>();
			if (f == null)
			{
				return;
			}
			f.sharedMesh = value;
		}
	}

	/// <summary>
	/// Registers this component as the draw target. It ensures a MeshFilter and a MeshRenderer
	/// exist before the mesh setter needs them, and allocates fixed-size buffers from MaxLineCount.
	/// </summary>
	void Start()
	{
		s_instance = this;

		var filter = GetComponent<MeshFilter>();
		if (filter == null)
		{
			gameObject.AddComponent<MeshFilter>();
		}
		var renderer = GetComponent<MeshRenderer>();
		if (renderer == null)
		{
			renderer = gameObject.AddComponent<MeshRenderer>();
		}
		// Queue 4000 is Unity's overlay range, which renders after opaque and transparent
		// geometry.
		renderer.material.renderQueue = 4000;

		m_pos = new Vector3[MaxLineCount * VertexCountPerLine];
		m_color = new Color[MaxLineCount * VertexCountPerLine];
		m_index = new int[MaxLineCount * IndexCountPerLine];

		mesh = new Mesh();
		// Marks the mesh for frequent updates, since Update rewrites it on every run.
		mesh.MarkDynamic();

		m_persistantLines = new List<PersistantLine>();
	}

	void Update()
	{
		{
			// Rebuilds the timed-line list, dropping lines whose end time has passed and redrawing
			// the rest. The redrawn lines fill the same buffers and count toward MaxLineCount.
			var nextList = new List<PersistantLine>();
			if (m_persistantLines != null)
			{
				foreach (var l in m_persistantLines)
				{
					if (l.endTime < Time.time)
					{
						continue;
					}

					// k is the elapsed fraction, turned into an alpha scale of 1 - k². With a 2 s
					// duration and 1 s elapsed, k = 0.5 and alpha is multiplied by 0.75.
					var k = (Time.time - l.startTime) / (l.endTime - l.startTime);
					k = Mathf.Pow(k, 2);
					k = 1 - k;
					var startColor = new Color(l.startColor.r, l.startColor.g, l.startColor.b, l.startColor.a * k);
					var endColor = new Color(l.endColor.r, l.endColor.g, l.endColor.b, l.endColor.a * k);
					DrawLineExImmediate(l.startWorld, l.endWorld, startColor, endColor, l.startWidthScreenPx, l.endWidthScreenPx);
					nextList.Add(l);
				}
			}
			m_persistantLines = nextList;
		}

		// With nothing drawn the object switches itself off; the next draw call switches it back
		// on.
		if (m_lineCount == 0)
		{
			gameObject.SetActive(false);
		}

		// Only the first m_lineCount*6 indices are copied, so vertices in unused slots are
		// uploaded but never drawn.
		var indexCount = m_lineCount * IndexCountPerLine;
		var optIndex = new int[indexCount];
		System.Array.Copy(m_index, 0, optIndex, 0, indexCount);

		// Clear drops the previous triangles before the new vertex data is assigned.
		mesh.Clear();
		mesh.vertices = m_pos;
		mesh.colors = m_color;
		mesh.triangles = optIndex;

		// Resetting the count starts a fresh batch for the next update.
		m_lineCount = 0;
	}
}
