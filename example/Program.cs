/*
 * Drives the game from a script of text commands. Main enters play mode, sets up the build, loads
 * build scene 0 and then hands each input line to Run until the input ends or quit arrives. Run
 * turns each command into simulated mouse input, direct UI calls or console output, and advances
 * the game through Frames whenever the game must see a step. Frames is the only place the game
 * steps here, and it sleeps whenever game time runs ahead of the wall clock started in Main. Find
 * resolves names for the commands that target objects, and PrintState prints a text snapshot of
 * what is on screen.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Calnoro.VME.Media;
using Calnoro.VME.Player;
using ch.sycoforge.Decal;
using ch.sycoforge.Decal.Projectors;
using ChartAndGraph;
using Shapes;
using TMPro;
using UMP;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The host: boots build scene 0 and runs the frame loop in real time, turning typed commands into
/// a user's input and printing what a person would see.
/// </summary>
public static class Program
{
    /// <summary>
    /// Each simulated frame advances game time by one thirtieth of a second, and wait converts
    /// seconds into frames with it.
    /// </summary>
    const float FrameTime = 1f / 30;
    /// <summary>
    /// Wall-clock time since the game started, compared with Time.time in Frames to hold the
    /// simulation to real speed.
    /// </summary>
    static readonly Stopwatch clock = new Stopwatch();

    public static void Main(string[] args)
    {
        Host.EnterPlayMode();
        Game.Setup();
        // Started after setup, so the time spent starting the asset server and registering scenes
        // is not counted against the frame pace.
        clock.Start();
        SceneManager.LoadScene(0);
        // One frame after loading lets the first scene's objects run before any command is read.
        Frames(1);
        // A file path as the first argument replays a script; otherwise commands come from
        // standard input.
        var input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
        string line;
        // Reading stops at the end of input or when Run returns false for quit.
        while ((line = input.ReadLine()) != null && Run(line.Trim()))
        {
        }
    }

    /// <summary>Runs one command; false on quit.</summary>
    public static bool Run(string line)
    {
        var w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Blank lines and lines starting with # are skipped without being echoed, so scripts can
        // carry their own comments.
        if (w.Length == 0 || w[0].StartsWith("#"))
        {
            return true;
        }
        Console.WriteLine("> " + line);
        // Everything after the command word, so names with spaces, such as "Audio Slider", survive
        // the split.
        string rest = line.Substring(w[0].Length).Trim();
        switch (w[0])
        {
            case "quit":
                return false;
            case "wait":
                // For example, wait 1.5 gives 1.5 / (1/30) = 45 frames; rounding means a wait
                // shorter than half a frame runs no frame at all.
                Frames((int)Math.Round(float.Parse(w[1]) / FrameTime));
                break;
            case "tap":
                Tap(new Vector3(float.Parse(w[1]), float.Parse(w[2]), 0));
                break;
            case "tapon":
                var target = Find<Transform>(rest);
                if (target)
                {
                    // The target's position in the main camera's space, where positive z lies in
                    // front of the camera.
                    var local = Camera.main.transform.worldToLocalMatrix.MultiplyPoint(target.position);
                    // Pixels per world unit at the target's depth: half the screen height over the
                    // tangent of half the vertical field of view, divided by depth. With a
                    // 1080-high screen, a 60 degree view and the target 10 units ahead, this is
                    // 540 / 0.577 / 10 ≈ 93.5, so a target 1 unit right of centre is tapped at x ≈
                    // 960 + 93.5 on a 1920-wide screen.
                    float scale = Screen.height / 2f / MathF.Tan(Camera.main.fieldOfView * 0.5f * Mathf.Deg2Rad) / local.z;
                    // At zero or negative depth the projection has no meaning, so no tap is made.
                    if (local.z > 0)
                    {
                        Tap(new Vector3(Screen.width / 2f + local.x * scale, Screen.height / 2f + local.y * scale, 0));
                    }
                    else
                    {
                        Console.WriteLine(rest + " is behind the camera");
                    }
                }
                break;
            case "drag":
                var from = new Vector3(float.Parse(w[1]), float.Parse(w[2]), 0);
                var to = new Vector3(float.Parse(w[3]), float.Parse(w[4]), 0);
                // Eleven pressed positions from start to end, one frame each, so the game sees a
                // continuous move before the release frame.
                for (int i = 0; i <= 10; i++)
                {
                    Input.SetMouse(true, Vector3.Lerp(from, to, i / 10f));
                    Frames(1);
                }
                Input.SetMouse(false, to);
                Frames(1);
                break;
            case "press":
                // Calls the button's listeners directly instead of tapping its rectangle; when
                // Find reports no match, only the frame runs.
                Find<Button>(rest)?.onClick.Invoke();
                Frames(1);
                break;
            case "slide":
                // The slider's name is the text between the command word and the last word: "slide
                // Audio Slider 0.5" drops " 0.5", then skips the six characters of "slide ",
                // leaving "Audio Slider", while 0.5 becomes the value.
                var slider = Find<Slider>(line.Substring(0, line.LastIndexOf(' ')).Substring(6).Trim());
                if (slider)
                {
                    slider.value = float.Parse(w[^1]);
                }
                Frames(1);
                break;
            case "posters":
                if (rest == "clear")
                {
                    // "posters clear" clears all posters; any other argument, including none,
                    // loads them all.
                    PosterHandler.EditorClearAll();
                }
                else
                {
                    PosterHandler.EditorLoadAll();
                }
                break;
            case "combine":
                var decals = UnityEngine.Object.FindObjectsOfType<EasyDecal>();
                foreach (var decal in decals)
                {
                    var box = decal.Projector as BoxProjector;
                    // Only box projectors are projected and listed; any other projector prints an
                    // empty candidate list.
                    box?.Project();
                    Console.WriteLine($"decal {decal.name} on " + string.Join(", ", box?.Candidates.Select(c => c.name) ?? new string[0]));
                }
                // Combines every decal found, after each box projector was projected above.
                foreach (var combined in RuntimeDecalCombiner.Combine(decals))
                {
                    Console.WriteLine($"combined {combined.name}: {combined.GetComponent<MeshFilter>().sharedMesh.vertices.Length} vertices");
                }
                break;
            case "state":
                PrintState();
                break;
            default:
                // Unknown commands print this usage line and the script keeps running.
                Console.WriteLine("commands: wait S | tap X Y | tapon NAME | drag X1 Y1 X2 Y2 | press BUTTON | slide SLIDER V | posters all|clear | combine | state | quit");
                break;
        }
        // Every command except quit keeps the input loop going.
        return true;
    }

    /// <summary>Frames paced in real time once the game runs, so downloads land as they would.</summary>
    static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Host.Frame(FrameTime);
            // Positive when the simulation is ahead of the wall clock; a lagging simulation is not
            // sped up, and its next frames simply run without sleeping.
            var ahead = Time.time - clock.Elapsed.TotalSeconds;
            if (clock.IsRunning && ahead > 0)
            {
                Thread.Sleep(TimeSpan.FromSeconds(ahead));
            }
        }
    }

    /// <summary>
    /// A press held for one frame, then a release for one frame, so the game sees both the down and
    /// the up state.
    /// </summary>
    static void Tap(Vector3 position)
    {
        Input.SetMouse(true, position);
        Frames(1);
        Input.SetMouse(false, position);
        Frames(1);
    }

    static T Find<T>(string name) where T : Component
    {
        // Matches either the GameObject's name or the text of any TMP text beneath it, so buttons
        // can be found by their label; with several matches, the first one returned wins.
        var found = UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(c => c.gameObject.name == name || c.GetComponentsInChildren<TMP_Text>().Any(t => t.text == name));
        // When nothing matches, the message is printed and null is returned, which every caller
        // tests before use.
        if (!found)
        {
            Console.WriteLine("nothing shown is named " + name);
        }
        return found;
    }

    /// <summary>
    /// Up to two decimals per axis, for example (1.5, 0, -2.25).
    /// </summary>
    static string V(Vector3 v) => $"({v.x:0.##}, {v.y:0.##}, {v.z:0.##})";

    static void PrintState()
    {
        Console.WriteLine($"time {Time.time:0.0} s, room {SceneManager.GetActiveScene().name}");
        var mover = UnityEngine.Object.FindObjectOfType<PlayerMover>();
        if (mover)
        {
            var look = Camera.main.transform;
            // Facing is the player's yaw in degrees; look and eye come from the main camera's
            // local rotation and local height.
            Console.WriteLine($"player at {V(mover.transform.position)}, facing {mover.transform.rotation.eulerAngles.y:0}, look {V(look.localRotation.eulerAngles)} (eye {look.localPosition.y:0.00}), {mover.status}");
        }
        Console.WriteLine("focused: " + (TouchableObject.lastTouched ? TouchableObject.lastTouched.name : "none"));
        // Only canvas groups with some opacity are listed, so panels faded out stay out of the
        // snapshot.
        foreach (var group in UnityEngine.Object.FindObjectsOfType<CanvasGroup>().Where(g => g.alpha > 0))
        {
            Console.WriteLine($"canvas {group.name}: alpha {group.alpha:0.00}");
        }
        foreach (var text in UnityEngine.Object.FindObjectsOfType<Text>().Where(t => !string.IsNullOrEmpty(t.text)))
        {
            Console.WriteLine($"text {text.name}: {text.text}");
        }
        foreach (var text in UnityEngine.Object.FindObjectsOfType<TMP_Text>().Where(t => !string.IsNullOrEmpty(t.text)))
        {
            Console.WriteLine($"text {text.name}: {text.text}");
        }
        foreach (var text in UnityEngine.Object.FindObjectsOfType<TextMesh>().Where(t => !string.IsNullOrEmpty(t.text)))
        {
            Console.WriteLine($"3D text {text.name}: {text.text}");
        }
        Console.WriteLine("buttons: " + string.Join(", ", UnityEngine.Object.FindObjectsOfType<Button>().Select(b => b.name)));
        foreach (var slider in UnityEngine.Object.FindObjectsOfType<Slider>())
        {
            Console.WriteLine($"slider {slider.name}: {slider.value:0.00}");
        }
        foreach (var renderer in UnityEngine.Object.FindObjectsOfType<Renderer>())
        {
            // Renderers without a material, or whose material has no main texture, are skipped.
            var texture = renderer.sharedMaterial ? renderer.sharedMaterial.mainTexture : null;
            if (texture)
            {
                // TrimEnd drops the trailing space left when the texture has no name.
                Console.WriteLine($"texture on {renderer.name}: {texture.width}x{texture.height} {texture.name}".TrimEnd());
            }
        }
        foreach (var player in UnityEngine.Object.FindObjectsOfType<UniversalMediaPlayer>().Where(p => p.Path != null))
        {
            // Players without a path are skipped; a null rendering-object list reads as empty, and
            // null or destroyed entries are dropped.
            Console.WriteLine($"video {player.Path}: {(player.IsPlaying ? "playing" : "not playing")} at {player.Position:0.00} on {string.Join(", ", (player.RenderingObjects ?? new GameObject[0]).Where(o => o).Select(o => o.name))}");
        }
        foreach (var source in UnityEngine.Object.FindObjectsOfType<AudioSource>().Where(s => s.clip))
        {
            Console.WriteLine($"audio {source.clip.name}: {(source.isPlaying ? "playing" : "not playing")} at {source.time:0.0} of {source.clip.length:0.0} s");
        }
        foreach (var chart in UnityEngine.Object.FindObjectsOfType<PyramidChart>())
        {
            Console.WriteLine($"pyramid {chart.name}: " + string.Join(", ", chart.DataSource.Categories.Select(c => $"{c.Name} (height {c.HeightRatio})")));
        }
        foreach (var chart in UnityEngine.Object.FindObjectsOfType<CandleChart>())
        {
            foreach (var category in chart.DataSource.Categories)
            {
                Console.WriteLine($"candles {chart.name}/{category.Key}: {category.Value.Count}, last {category.Value.LastOrDefault()}");
            }
        }
        foreach (var chart in UnityEngine.Object.FindObjectsOfType<GraphChartBase>())
        {
            foreach (var category in chart.DataSource.Categories)
            {
                // Each graph category prints its points, then the vertical view's origin and size.
                Console.WriteLine($"graph {chart.name}/{category.Key}: " + string.Join(" ", category.Value.Select(p => $"({p.x:0.##}, {p.y:0.##})")) + $"; view {chart.ScrollableData.VerticalViewOrigin:0.##} + {chart.ScrollableData.VerticalViewSize:0.##}");
            }
        }
        foreach (var bar in UnityEngine.Object.FindObjectsOfType<ChartMaterialController>().Where(b => b.Selected))
        {
            Console.WriteLine($"bar {bar.name} selected");
        }
        foreach (var drawn in Draw.Drawn)
        {
            // Shapes are counted per kind for each drawing object; the next line lists only those
            // that carry text.
            Console.WriteLine($"shapes of {drawn.Key.name}: " + string.Join(", ", drawn.Value.GroupBy(s => s.Kind).Select(g => $"{g.Count()} {g.Key}")));
            Console.WriteLine("  texts: " + string.Join(" | ", drawn.Value.Where(s => s.Text != null).Select(s => s.Text)));
        }
        // Scenery that moves by itself, the door leaves, the ambient objects and the decals shown.
        foreach (var moving in UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.GetComponent<RotateObject>() || t.GetComponent<SimpleMove>() || t.name.StartsWith("Hyperloop Pod Car") || t.name.StartsWith("Door ") || t.name.EndsWith(" Cube")))
        {
            Console.WriteLine($"{moving.name} at {V(moving.position)}, turned to {V(moving.rotation.eulerAngles)}");
        }
        foreach (var tag in new[] { "CountryColor1", "CountryColor2", "CountryColor3" })
        {
            // Every MeshRenderer under each object with the tag, printed with its shared
            // material's colour.
            foreach (var tinted in GameObject.FindGameObjectsWithTag(tag).SelectMany(g => g.GetComponentsInChildren<MeshRenderer>()))
            {
                Console.WriteLine($"{tag} {tinted.name}: {tinted.sharedMaterial.color}");
            }
        }
        var ambient = UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().Where(b => b is SparksExecutioner || b is PrefabSnap || b is Todo);
        // DefaultIfEmpty makes an empty list print "none" instead of nothing.
        Console.WriteLine("ambient: " + string.Join(", ", ambient.Select(b => b.name).DefaultIfEmpty("none")));
        Console.WriteLine("decals shown: " + string.Join(", ", UnityEngine.Object.FindObjectsOfType<EasyDecal>().Select(d => d.name).DefaultIfEmpty("none")));
        // Labels drawn through the immediate-mode GUI.
        foreach (var label in GUI.labels)
        {
            Console.WriteLine("label: " + label.text);
        }
    }
}
