/*
 * Checks the Foyer's ambient scenery and displays: the pods and their eased slide, the roaming
 * robot and the rotating sculpture, the FPS label, the pyramid and candle charts, bar selection,
 * and the runtime decal combiner. Each test enters the Foyer itself, mostly with a second argument
 * of 0 and with 5 for the FPS test. It then advances time with Seconds or Frames and inspects
 * objects found by name. The helpers at the end find objects, build extra decals, round vertices
 * into sorted strings, and compare positions by distance, so the assertions depend neither on
 * search order nor on small float differences.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ch.sycoforge.Decal;
using ch.sycoforge.Decal.Projectors;
using ChartAndGraph;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The ambient scenery, the FPS display, the charts and the decals in the Foyer.
/// </summary>
public class SceneryTests : World
{
    [Fact]
    public void PodsComeAtOnceAndEvery14sAndSlideAway()
    {
        Enter("Foyer", 0);
        // Waits up to 30 frames for the first pod, which must appear at (20, 6, 18).
        for (int i = 0; i < 30 && Pods().Length == 0; i++)
        {
            Frames(1);
        }
        var pod = Assert.Single(Pods());
        AssertNear(new Vector3(20, 6, 18), pod.position);

        // Eased in: an eighth of the way at half time, nearly all of it just before the end.
        Seconds(5);
        // An eighth of the way at x -5 is 25 units covered, so the whole run is 200 units and ends
        // near x -180, which is what the check at 9.9 s expects.
        AssertNear(new Vector3(-5, 6, 18), pod.position, 0.5f);
        Seconds(4.9f);
        Assert.InRange(Assert.Single(Pods()).position.x, -180f, -170f);
        Seconds(0.2f);
        // At 10.1 s the pod is gone once its slide has ended.
        Assert.Empty(Pods());

        // The next pod is due 14 seconds after the first: there is none at 13.9 s, and at 14.1 s
        // there is one just leaving x 20.
        Seconds(3.8f);
        Assert.Empty(Pods());
        Seconds(0.2f);
        Assert.InRange(Assert.Single(Pods()).position.x, 19f, 20f);
    }

    [Fact]
    public void SceneryTurnsCirclesOnTheGroundAndTidiesUp()
    {
        Enter("Foyer", 0);
        // No object with either of these names may remain in the running Foyer.
        Assert.Null(Named("Prefab Snap"));
        Assert.Null(Named("Todo Note"));
        var sculpture = Named("Rotating Sculpture").transform;
        var robot = Named("Roaming Robot").transform;
        float yaw = sculpture.rotation.eulerAngles.y;

        // A low step 30 degrees (1.5 s) ahead on the robot's circle: it climbs on and comes down.
        var start = robot.position;
        // The box's centre sits half of its 0.5 height up, so its top is 0.5 above the robot's
        // start height.
        Build.Box("Step", null, Quaternion.AngleAxis(30, Vector3.up) * start + new Vector3(0, 0.25f, 0), new Vector3(1, 0.5f, 1));
        Seconds(1.5f);
        // 30 degrees in 1.5 s: on the step the robot is 0.5 higher, and 1.5 s later, at 60
        // degrees, it is back at its start height.
        AssertNear(Quaternion.AngleAxis(30, Vector3.up) * start + new Vector3(0, 0.5f, 0), robot.position, 0.05f);
        Seconds(1.5f);
        AssertNear(Quaternion.AngleAxis(60, Vector3.up) * start, robot.position, 0.05f);

        // The sparks exist at 5.5 s and are gone by 7.5 s.
        Seconds(2.5f);
        Assert.NotNull(Named("Sparks"));
        Seconds(2);
        Assert.Null(Named("Sparks"));
        // A quarter turn at 7.5 s, and again at 37.5 s, a quarter into the second turn.
        Assert.InRange(Turn(yaw, sculpture.rotation.eulerAngles.y), 89f, 91f);
        Seconds(30);
        // 90 degrees in 7.5 s is 12 degrees a second and a full turn every 30 s, so 30 s later the
        // offset from the start is the same.
        Assert.InRange(Turn(yaw, sculpture.rotation.eulerAngles.y), 89f, 91f);
    }

    [Fact]
    public void FpsLabelShowsSmoothedFrameTimeAndRate()
    {
        Enter("Foyer", 5);
        Assert.Equal("33.3 ms (30 fps)", FpsLabel());

        // One slow frame of 100 ms moves the reading a tenth of the way: 40 ms.
        Host.Frame(0.1f);
        Assert.Equal("40.0 ms (25 fps)", FpsLabel());
        for (int i = 0; i < 10; i++)
        {
            Host.Frame(0.1f);
        }
        // Each 100 ms frame closes a tenth of the gap: from 40 ms the 60 ms gap shrinks by 0.9^10
        // ≈ 0.349 to about 20.9 ms, giving 79.1 ms, and 1000 / 79.1 ≈ 12.6 is shown as 13 fps.
        Assert.Equal("79.1 ms (13 fps)", FpsLabel());
    }

    [Fact]
    public void ChartsFillPyramidAndCandles()
    {
        Enter("Foyer", 0);
        var category = Assert.Single(Find<PyramidChart>("Pyramid Chart").DataSource.Categories);
        Assert.Equal(("New category", 3f), (category.Name, category.HeightRatio));

        var candles = Find<CandleChart>("Candle Chart").DataSource.Categories["Player 1"];
        Assert.Equal(30, candles.Count);
        // The starting candles lie a third of a unit apart, from 0 up to 9.667, compared after
        // rounding to three places.
        Assert.Equal(Enumerable.Range(0, 30).Select(i => Math.Round(i / 3.0, 3)), candles.Select(c => Math.Round(c.Start, 3)));
        Seconds(3.5f);
        // One candle more by 3.5 s and another by 6.5 s, starting at 10.3 and 10.6.
        Assert.Equal(31, candles.Count);
        Seconds(3);
        Assert.Equal(new[] { 10.3, 10.6 }, candles.Skip(30).Select(c => Math.Round(c.Start, 3)));
        // Every candle, whether initial or added, has High above and Low below both Open and
        // Close.
        Assert.All(candles, c => Assert.True(c.High >= c.Open && c.High >= c.Close && c.Open >= c.Low && c.Close >= c.Low, c.ToString()));
    }

    [Fact]
    public void BarSelectionReachesOnlyItsBarAndWorksWithoutMaster()
    {
        Enter("Foyer", 0);
        Program.Run("press Toggle Bar A1");
        Assert.Equal("Bar A1", ShownSelected());
        // Select is not a toggle: pressed twice, B1 stays selected next to A1, and toggling A1
        // again removes only A1.
        Program.Run("press Select Bar B1");
        Program.Run("press Select Bar B1");
        Assert.Equal("Bar A1, Bar B1", ShownSelected());
        Program.Run("press Toggle Bar A1");
        Assert.Equal("Bar B1", ShownSelected());

        // A bar on its own (no master above it) starts quietly and still answers its own calls.
        var lone = Build.Obj("Lone Bar");
        // The category and group fields are set to the names the selection calls use below.
        Build.Add<BarInfo>(lone, "Category", "Category C", "Group", "Group 1");
        lone.AddComponent<ChartMaterialController>();
        var selection = lone.AddComponent<customBarSelection>();
        Frames(1);
        // log must hold no exception from the lone bar starting up without a master.
        Assert.DoesNotContain(log, m => m.Contains("Exception"));
        selection.ToogleSelection("Category C", "Group 1");
        // Toggling on the lone bar selects it next to B1, and SetSelection with false deselects it
        // again.
        Assert.Equal("Bar B1, Lone Bar", ShownSelected());
        selection.SetSelection("Category C", "Group 1", false);
        Assert.Equal("Bar B1", ShownSelected());

        // A destroyed bar leaves its master: the buttons go on working for the others.
        Object.Destroy(Named("Bar B1"));
        Frames(1);
        Program.Run("press Toggle Bar A1");
        Assert.Equal("Bar A1", ShownSelected());
    }

    [Fact]
    public void CombineMergesTheDecalsOnTheWall()
    {
        Enter("Foyer", 0);
        var decals = new[] { Find<EasyDecal>("Decal A"), Find<EasyDecal>("Decal B") };
        // Runs the combine command over the Foyer's two wall decals.
        Program.Run("combine");

        // Decal A's box also overlaps the bench, but only the wall receives it.
        Assert.Equal(new[] { "Decal Wall" }, Box(decals[0]).Candidates.Select(c => c.name));
        var combined = Assert.Single(Combined());
        Assert.Equal("Combined Decals Root [Foyer Decal Atlas]", combined.name);
        // The expected vertices are each decal's projector mesh taken into world space; both sides
        // are rounded and sorted, so vertex order does not matter.
        var expected = decals.SelectMany(d => d.Projector.Mesh.vertices.Select(v => d.LocalToWorldMatrix.MultiplyPoint3x4(v)));
        Assert.Equal(Rounded(expected), Rounded(combined.GetComponent<MeshFilter>().sharedMesh.vertices));
        // Once merged, the source decals are deactivated.
        Assert.All(decals, d => Assert.False(d.gameObject.activeSelf));
    }

    [Fact]
    public void CombineGroupsPerAtlasAndSkipsOthersAndFilterWithoutReceiverKeepsNone()
    {
        Enter("Foyer", 0);
        // An empty input gives an empty result.
        Assert.Empty(RuntimeDecalCombiner.Combine(new EasyDecal[0]));

        var b = Find<EasyDecal>("Decal B");
        // With no exclusive receiver the filter keeps no candidate, so the projection leaves the
        // mesh empty.
        b.GetComponent<CandidateFilter>().ExclusiveReceiver = null;
        Box(b).Project();
        Assert.Empty(Box(b).Candidates);
        Assert.Empty(b.Projector.Mesh.vertices);

        var a = Find<EasyDecal>("Decal A");
        // C uses a second atlas, D is in mesh source mode and E has no projector: only A and C
        // combine, one root per atlas with 4 vertices each, and only they are deactivated.
        var other = Decal("Decal C", "Atlas", Build.Asset<DecalTextureAtlas>("Second Atlas", "Material", Build.Mat()));
        var meshMode = Decal("Decal D", "Source", SourceMode.Mesh);
        var noProjector = Decal("Decal E");
        noProjector.Projector = null;
        Box(a).Project();
        Box(other).Project();
        var result = RuntimeDecalCombiner.Combine(new[] { a, other, meshMode, noProjector });
        Assert.Equal(new[] { "Combined Decals Root [Foyer Decal Atlas]", "Combined Decals Root [Second Atlas]" }, result.Select(o => o.name).OrderBy(n => n));
        Assert.All(result, o => Assert.Equal(4, o.GetComponent<MeshFilter>().sharedMesh.vertices.Length));
        Assert.Equal(new[] { false, false, true, true }, new[] { a, other, meshMode, noProjector }.Select(d => d.gameObject.activeSelf));
    }

    static Transform[] Pods() => Object.FindObjectsOfType<Transform>().Where(t => t.name == "Hyperloop Pod Car(Clone)").ToArray();

    static GameObject Named(string name) => Object.FindObjectsOfType<Transform>().FirstOrDefault(t => t.name == name)?.gameObject;

    static IEnumerable<GameObject> Combined() => Object.FindObjectsOfType<MeshFilter>().Where(f => f.name.StartsWith("Combined Decals Root")).Select(f => f.gameObject);

    /// <summary>
    /// A direct cast, so a decal whose projector is not a BoxProjector throws an
    /// InvalidCastException here.
    /// </summary>
    static BoxProjector Box(EasyDecal decal) => (BoxProjector)decal.Projector;

    /// <summary>A decal on the wall beside the Foyer's (no atlas unless given); fields as the inspector sets them.</summary>
    static EasyDecal Decal(string name, params object[] fields)
    {
        // Placed at (3, 2.2, 12.85) at half scale; fields holds name and value pairs, as the calls
        // with Atlas and Source show.
        var go = Build.Obj(name, null, new Vector3(3, 2.2f, 12.85f));
        go.transform.localScale = Vector3.one * 0.5f;
        return Build.Add<EasyDecal>(go, fields);
    }

    /// <summary>
    /// Exactly one label ending in "fps)" must be on screen, or Assert.Single fails.
    /// </summary>
    static string FpsLabel() => Assert.Single(GUI.labels, l => l.text.EndsWith("fps)")).text;

    /// <summary>
    /// Sorted and joined, so the result does not depend on the order FindObjectsOfType returns.
    /// </summary>
    static string ShownSelected() => string.Join(", ", Object.FindObjectsOfType<ChartMaterialController>().Where(c => c.ShownSelected).Select(c => c.name).OrderBy(n => n));

    /// <summary>
    /// Signed shortest turn in the range -180 to 180: from 350 to 80, -270 % 360 is -270, plus 540
    /// is 270, % 360 is 270, and minus 180 gives 90.
    /// </summary>
    static float Turn(float from, float to) => ((to - from) % 360 + 540) % 360 - 180;

    static string[] Rounded(IEnumerable<Vector3> points) => points.Select(p => $"{p.x:0.00} {p.y:0.00} {p.z:0.00}").OrderBy(s => s).ToArray();

    /// <summary>
    /// Compares the distance between the points, not each component, against a default tolerance of
    /// 0.01.
    /// </summary>
    static void AssertNear(Vector3 expected, Vector3 actual, float tolerance = 0.01f) =>
        Assert.True((expected - actual).magnitude <= tolerance, $"expected {expected}, was {actual}");
}
