using Calnoro.VME;
using Calnoro.VME.Media;
using Calnoro.VME.Scripts.Baz;
using Calnoro.VME.UI;
using ch.sycoforge.Decal;
using ChartAndGraph;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The Foyer (build index 2). The player enters at "DEFAULT" (0, 0, -6) facing +z; "reception"
/// (0, 0, -1.5) faces the first row of exhibits. Rows of exhibits at z 0.5, 4 and 7.5 (x -1.6 and
/// 1.6, facing the player) are within touch range from reception, "Rug A" and "Rug B"; the portal
/// closes the hall at z 11. Triggers sit on the floor on layer 2 (Ignore Raycast), so taps pass
/// through them to the floor; screens, door leaves and scenery have no colliders.
/// </summary>
public static class FoyerScene
{
    static GameObject loadingDot, podCar;
    static DecalTextureAtlas atlas;
    static Condition portalUnlocked;
    static SceneReaction toCountryRoom, toCountryRoomUnlocked;

    public static void Register()
    {
        loadingDot = Host.BuildPrefab(() => Panel("Loading Dot", null, Vector3.zero, Vector3.one * 0.05f));
        podCar = Host.BuildPrefab(() => Panel("Hyperloop Pod Car", null, Vector3.zero, new Vector3(3, 1, 1)));
        atlas = Build.Asset<DecalTextureAtlas>("Foyer Decal Atlas", "Material", Build.Mat("Unlit/Texture"));
        portalUnlocked = Build.Asset<Condition>("Portal unlocked");
        toCountryRoom = Build.Asset<SceneReaction>("To Country Room", "delay", 0.5f,
            "scene", Build.Ref("Country Room"), "startingPointInSceneName", "DEFAULT");
        toCountryRoomUnlocked = Build.Asset<SceneReaction>("To Country Room reception", "delay", 0f,
            "scene", Build.Ref("Country Room"), "startingPointInSceneName", "reception");
        Host.RegisterScene("Foyer", 2, BuildRoom);
    }

    static void BuildRoom()
    {
        Build.Add<UIManager>(Build.Obj("UI Manager"), "uiSceneAssetReference", Build.Ref("UI"));
        Build.Box("Floor", null, new Vector3(0, -0.05f, 0), new Vector3(30, 0.1f, 30));
        var mover = Build.Player(new Vector3(0, 0, -6));
        Build.Marker("DEFAULT", new Vector3(0, 0, -6), 0);
        Build.Marker("reception", new Vector3(0, 0, -1.5f), 0);
        Panel("Rug A", null, new Vector3(0, 0.005f, 2), new Vector3(1.2f, 0.01f, 0.8f));
        Panel("Rug B", null, new Vector3(0, 0.005f, 5.5f), new Vector3(1.2f, 0.01f, 0.8f));

        // Row 1: poster and video (the video plays on itself and on a big screen above).
        var poster = Exhibit<PosterHandler>("Poster", new Vector3(-1.6f, 1.4f, 0.5f), new Vector3(1, 1.4f, 0.05f), true,
            "urlFolder", "foyer/", "urlFile", "welcome.jpg", "defaultMaterial", Build.Mat());
        var video = Exhibit<VideoHandler>("Video", new Vector3(1.6f, 1.3f, 0.5f), new Vector3(1.6f, 0.9f, 0.05f), true);
        var bigScreen = Panel("Video Screen 2", null, new Vector3(1.6f, 3.2f, 1), new Vector3(3.2f, 1.8f, 0.05f), 180);
        Build.Set(video, "urlFolder", "foyer/", "urlFile", "welcome", "quality640x360", true,
            "screens", new[] { video.gameObject, bigScreen }, "loadingIndicatorPrefab", loadingDot,
            "screenMaterial", Build.Mat(), "screenUnlitMaterial", Build.Mat("Unlit/Texture"));

        // Row 2: text and audio; row 3: audio without a file and a download.
        Exhibit<TextHandler>("Text", new Vector3(-1.6f, 1.3f, 4), new Vector3(1, 0.7f, 0.05f), true,
            "title", "Welcome to the Virtual Exhibition",
            "description", "Walk up to an exhibit and touch it to look closer. The portal at the end of the hall leads to the Country Room.");
        Exhibit<AudioHandler>("Audio", new Vector3(1.6f, 1.2f, 4), new Vector3(0.5f, 0.5f, 0.3f), true,
            "urlFile", "foyer-welcome.ogg", "loadingIndicatorPrefab", loadingDot);
        Exhibit<AudioHandler>("Audio (No File)", new Vector3(-1.6f, 1.2f, 7.5f), new Vector3(0.5f, 0.5f, 0.3f), true,
            "urlFile", "", "loadingIndicatorPrefab", loadingDot);
        Exhibit<DownloadFileHandler>("Download", new Vector3(1.6f, 1.2f, 7.5f), new Vector3(0.5f, 0.7f, 0.1f), false,
            "url", "http://assets.example/storage/en/event/documents/foyer-floor-plan.pdf");

        // The video zone plays on its own screen while the player stands in it.
        var zoneScreen = Panel("Video Zone Screen", null, new Vector3(-3.5f, 2, 4.1f), new Vector3(1.6f, 0.9f, 0.05f), 180);
        Build.Add<VideoTriggerHandler>(Trigger("Video Zone", new Vector3(-3.5f, 0, 2.5f), new Vector3(2, 2, 2)),
            "urlFolder", "foyer/", "urlFile", "zone", "quality640x360", true,
            "screens", new[] { zoneScreen }, "loadingIndicatorPrefab", loadingDot);

        // The sliding door: its trigger lies in front of the leaves, which slide 2 units apart.
        var door = Trigger("Door", new Vector3(3.5f, 0, 2.5f), new Vector3(3, 2, 2));
        Build.Add<DoorTrigger>(door,
            "leftDoor", Panel("Door Left", door.transform, new Vector3(0.5f, 1.25f, 1.3f), new Vector3(1, 2.5f, 0.1f)),
            "rightDoor", Panel("Door Right", door.transform, new Vector3(-0.5f, 1.25f, 1.3f), new Vector3(1, 2.5f, 0.1f)));

        // The escalator flies the player up to the mezzanine.
        var escalator = Trigger("Escalator", new Vector3(-3.5f, 0, 6.5f), new Vector3(1.5f, 2, 1.5f));
        Panel("Escalator Steps", escalator.transform, new Vector3(0, 1.5f, 2.5f), new Vector3(1.2f, 0.2f, 5));
        Build.Add<Escalator>(escalator, "endPosition", Build.Obj("Escalator End", escalator.transform, new Vector3(0, 3, 5)).transform);
        Build.Box("Mezzanine", null, new Vector3(-3.5f, 2.95f, 12.5f), new Vector3(4, 0.1f, 3));

        BuildPortal(mover);
        var room = BuildScenery();
        var savers = Build.Obj("Room State");
        Build.Add<PositionSaver>(savers, "transformToSave", room.robot, "saveData", Game.PlayerSaveData, "uniqueIdentifier", "foyer-robot");
        Build.Add<RotationSaver>(savers, "transformToSave", room.sculpture, "saveData", Game.PlayerSaveData, "uniqueIdentifier", "foyer-sculpture");
        Build.Add<GameObjectActivitySaver>(savers, "gameObjectToSave", room.decal, "saveData", Game.PlayerSaveData, "uniqueIdentifier", "foyer-decal");
        Build.Add<BehaviourEnableStateSaver>(savers, "behaviourToSave", mover.agent, "saveData", Game.PlayerSaveData, "uniqueIdentifier", "foyer-agent");
    }

    /// <summary>
    /// Touching the portal walks the player to its interaction location (facing the portal); the
    /// locked condition fails, so the default reaction leads to the Country Room.
    /// </summary>
    static void BuildPortal(Calnoro.VME.Player.PlayerMover mover)
    {
        var portal = Build.Obj("Portal", null, new Vector3(0, 1.5f, 11), 180);
        portal.layer = 9;
        portal.AddComponent<BoxCollider>().size = new Vector3(2, 3, 0.2f);
        Panel("Portal Frame", portal.transform, Vector3.zero, new Vector3(2, 3, 0.2f));
        var location = Build.Obj("Portal Interaction Location", portal.transform, new Vector3(0, -1.5f, 1.5f), 180);
        var unlocked = Build.Obj("Portal Unlocked Reaction", portal.transform);
        var conditions = Build.Add<ConditionCollection>(unlocked, "requiredConditions", new[] { portalUnlocked },
            "reactionCollection", Build.Add<ReactionCollection>(unlocked, "reactions", new Reaction[] { toCountryRoomUnlocked }));
        var fallback = Build.Add<ReactionCollection>(Build.Obj("Portal Default Reaction", portal.transform),
            "reactions", new Reaction[] { toCountryRoom });
        var interactable = Build.Add<Interactable>(portal, "interactionLocation", location.transform,
            "conditionCollections", new[] { conditions }, "defaultReactionCollection", fallback);
        Build.Add<Portal>(portal, "pm", mover, "interactable", interactable);
    }

    /// <summary>Ambient pieces, charts and decals; returns what the savers keep.</summary>
    static (Transform robot, Transform sculpture, GameObject decal) BuildScenery()
    {
        Build.Add<HyperloopPod>(Build.Obj("Hyperloop Pod", null, new Vector3(20, 6, 18)), "hyperloopPodPrefab", podCar);
        var sculpture = Panel("Rotating Sculpture", null, new Vector3(3, 1, 10), new Vector3(0.6f, 0.6f, 0.6f));
        Build.Add<RotateObject>(sculpture);
        var robot = Build.Obj("Roaming Robot", null, new Vector3(3.5f, 0, 0));
        Panel("Robot Body", robot.transform, new Vector3(0, 0.3f, 0), new Vector3(0.4f, 0.6f, 0.4f));
        Build.Add<SimpleMove>(robot, "AngularSpeed", 20f);
        Build.Add<SparksExecutioner>(Panel("Sparks", null, new Vector3(0, 2.6f, 6), Vector3.one * 0.1f), "Lifetime", 6f);
        Build.Add<PrefabSnap>(Build.Obj("Prefab Snap", null, new Vector3(-5, 0, -3)), "prefabObject", podCar);
        var note = Build.Obj("Todo Note", null, new Vector3(5, 1, -3));
        var noteText = note.AddComponent<TextMesh>();
        noteText.text = "TODO: hang the sponsors' banner";
        Build.Add<Todo>(note, "textMesh", noteText);

        var pyramid = Panel("Pyramid Chart", null, new Vector3(-4.5f, 1.5f, 9), new Vector3(1.5f, 1.5f, 0.05f), 180);
        pyramid.AddComponent<PyramidChart>();
        Build.Add<PyramidFeed>(pyramid, "newCategory", Build.Mat());
        var candles = Panel("Candle Chart", null, new Vector3(4.5f, 1.5f, 9), new Vector3(2, 1.2f, 0.05f), 180);
        candles.AddComponent<CandleChart>();
        candles.AddComponent<CandleChartFeed>();

        // Bars under a master selection, and two buttons wired as the chart's click event would be.
        var bars = Build.Obj("Bar Chart", null, new Vector3(4.5f, 0, 6.5f), 180);
        var master = bars.AddComponent<masterBarSelection>();
        string[,] info = { { "Category A", "Group 1" }, { "Category A", "Group 2" }, { "Category B", "Group 1" } };
        for (int i = 0; i < 3; i++)
        {
            var bar = Panel("Bar " + (char)('A' + i / 2) + (1 + i % 2), bars.transform, new Vector3(0.5f * i - 0.5f, 0.4f + 0.2f * i, 0), new Vector3(0.3f, 0.8f + 0.4f * i, 0.3f));
            Build.Add<BarInfo>(bar, "Category", info[i, 0], "Group", info[i, 1]);
            bar.AddComponent<ChartMaterialController>();
            bar.AddComponent<customBarSelection>();
        }
        Build.Add<Button>(Build.Obj("Toggle Bar A1", bars.transform)).onClick.AddListener(() => master.ToogleSelection("Category A", "Group 1"));
        Build.Add<Button>(Build.Obj("Select Bar B1", bars.transform)).onClick.AddListener(() => master.SetSelection("Category B", "Group 1", true));

        // Two decals share the atlas; the bench also touches decal A but only the wall receives it.
        var wall = Build.Box("Decal Wall", null, new Vector3(4, 1.5f, 13), new Vector3(3, 3, 0.2f));
        Build.Box("Decal Bench", null, new Vector3(4, 0.25f, 12.5f), new Vector3(3, 0.5f, 0.6f));
        GameObject first = null;
        foreach (var (name, at) in new[] { ("Decal A", new Vector3(3.5f, 0.6f, 12.85f)), ("Decal B", new Vector3(4.5f, 1.6f, 12.85f)) })
        {
            var decal = Build.Obj(name, null, at);
            decal.transform.localScale = Vector3.one * 0.5f;
            Build.Add<EasyDecal>(decal, "Source", SourceMode.Decal, "Atlas", atlas);
            Build.Add<CandidateFilter>(decal, "ExclusiveReceiver", wall);
            first ??= decal;
        }
        return (robot.transform, sculpture.transform, first);
    }

    /// <summary>An exhibit on layer 9 facing the player (-z), with its handler and maybe a Zoom.</summary>
    static T Exhibit<T>(string name, Vector3 position, Vector3 size, bool zoom, params object[] fields) where T : Component
    {
        var go = Build.Box(name, null, position, size, 9, 180);
        if (zoom)
        {
            go.AddComponent<Zoom>();
        }
        return Build.Add<T>(go, fields);
    }

    /// <summary>Seen but not hit: a renderer without a collider (screens, leaves, scenery).</summary>
    static GameObject Panel(string name, Transform parent, Vector3 position, Vector3 size, float yaw = 0)
    {
        var go = Build.Obj(name, parent, position, yaw);
        go.transform.localScale = size;
        go.AddComponent<MeshFilter>();
        go.AddComponent<MeshRenderer>().sharedMaterial = Build.Mat();
        return go;
    }

    /// <summary>A trigger volume standing on the floor (just above it, so the floor does not count).</summary>
    static GameObject Trigger(string name, Vector3 floorPoint, Vector3 size)
    {
        var go = Build.Obj(name, null, floorPoint);
        go.layer = 2;
        var box = go.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.center = new Vector3(0, size.y / 2 + 0.05f, 0);
        box.size = size;
        return go;
    }
}
