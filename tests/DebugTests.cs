/*
 * Checks the on-screen debug tools and the geometry helpers. The first test drives the frame
 * counter, the log mirror with its ignore and highlight filters, the enable/disable watcher and
 * the finish cheat button. The second draws through the static line, dot and label calls and
 * inspects the meshes and text they produce. It then checks Geom's distance, ray and bounds math
 * on small worked cases.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Build;

public class DebugTests
{
    [Fact]
    public void FrameRateAndLogLinesShowOnScreenAndTheCheatFinishesAPowerFinish()
    {
        World.Start();
        Text fps = null, log = null;
        PowerFinish finish = null;
        World.Load(() =>
        {
            fps = Go("FPS").Add<Text>();
            fps.gameObject.Add<FPS>(f => f.SampleCount = 10);
            log = Go("Log").Add<Text>();
            World.Add<DebugLogOnScreen>("LogOnScreen", d => { d.Target = log; d.IgnoreFilter = new[] { "noise" }; d.HiliteFilter = new[] { "Saved" }; });
            Go("Watched").Add<OnEnableDebug>();
            Camera("Camera");
            var system = Go("Power").Add<PowerSystem>();
            finish = GameScenes.PowerFinish(system.transform, Vector3.zero);
            World.Add<GUIButtonCheat>("Cheat", c => c.FinishReference = finish);
        });
        EngineHost.Frame(10);
        // After ten frames with SampleCount 10, the counter is expected to read 30.
        Assert.Equal("30", fps.text);

        Debug.Log("Saved: level-1");
        Debug.Log("noise");
        GameObject.Find("Watched").SetActive(false);
        EngineHost.Frame();
        // Lines matching HiliteFilter are wrapped in a yellow color tag, and lines matching
        // IgnoreFilter never appear. Disabling the watched object is logged with its name.
        Assert.Contains("<color=yellow>Saved: level-1</color>", log.text);
        Assert.Contains("[OnEnableDebug]Watched was disabled", log.text);
        Assert.DoesNotContain("noise", log.text);

        Assert.False(finish.Finished);
        // The cheat is pressed through an immediate-mode GUI button labelled "Finish Finish". Two
        // frames later the finish is done and its signal is at 1.
        EngineHost.GUIButton("Finish Finish");
        EngineHost.Frame(2);
        Assert.True(finish.Finished);
        Assert.Equal(1f, finish.m_SignalSource.Value);
    }

    [Fact]
    public void DebugLinesDotsAndLabelsAreBuilt()
    {
        World.Start();
        DebugRender lines = null;
        DebugDots dots = null;
        DebugText labels = null;
        World.Load(() =>
        {
            Camera("Camera").transform.position = new Vector3(0, 0, -5);
            lines = World.Add<DebugRender>("Lines", r => r.MaxLineCount = 8);
            dots = World.Add<DebugDots>("Dots", d => d.MaxDotCount = 8);
            labels = World.Add<DebugText>("Labels", t =>
            {
                t.TemplateText = Go("Template", t.transform);
                t.TemplateText.Add<TextMesh>();
            });
        });
        DebugRender.DrawLine(Vector3.zero, Vector3.right, Color.red);
        DebugRender.DrawLine(Vector3.zero, Vector3.up, Color.green, 2f);
        DebugDots.DrawDot(Vector3.zero, Color.blue, 4);
        DebugText.DrawText("Label", "Hello", Vector3.up, Color.white, 0.1f);
        EngineHost.Frame();
        // Two drawn lines give 12 triangle indices, six per line, and the green line's color
        // reaches the mesh colors.
        Assert.Equal(12, lines.GetComponent<MeshFilter>().sharedMesh.triangles.Length);
        Assert.Contains(Color.green, lines.GetComponent<MeshFilter>().sharedMesh.colors);
        Mesh dot = dots.GetComponent<MeshFilter>().sharedMesh;
        Vector3 a = dot.vertices[dot.triangles[0]], b = dot.vertices[dot.triangles[1]], c = dot.vertices[dot.triangles[2]];
        // The cross product of the first triangle's edges must point toward the camera at z = -5,
        // so the dot is wound to face it.
        Assert.True(Vector3.Dot(Vector3.Cross(b - a, c - a), UnityEngine.Camera.main.transform.position - a) > 0);
        Assert.Equal("Hello", labels.transform.Find("Label").GetComponent<TextMesh>().text);

        // Point (1, 1, 0) lies 1 unit from the segment along the x axis.
        Assert.Equal(1f, Geom.PointDistToLine(Vector3.zero, Vector3.right * 2, new Vector3(1, 1, 0)), 4);
        // The segments' closest points are (0, 0, 0) and (0, 0, 1), both at the segments'
        // midpoints. That gives a distance of 1 and both fractions 0.5.
        Assert.Equal(0f, Geom.LineLineDist(new Vector3(-1, 0, 0), new Vector3(1, 0, 0), new Vector3(0, -1, 1), new Vector3(0, 1, 1), out float f0, out float f1) - 1, 4);
        Assert.Equal((0.5f, 0.5f), (f0, f1));
        // A ray starting at z = 1 and heading back hits the triangle in the z = 0 plane after a
        // distance of 1, which is the value expected in the last out parameter.
        Geom.GetTriangleCoordsForRay(new Vector3(0.2f, 0.2f, 1), Vector3.back, Vector3.zero, Vector3.up, Vector3.right, out _, out float fromBehind);
        Assert.Equal(1f, fromBehind, 4);
        labels.transform.rotation = Quaternion.Euler(0, 45, 0);
        // A unit cube turned 45° about y has x extents of 0.5 × (cos 45° + sin 45°) ≈ 0.7071.
        Bounds box = Geom.GetAABB(labels.transform, new Bounds(Vector3.zero, Vector3.one));
        Assert.Equal(0.7071f, box.extents.x, 3);
    }
}
