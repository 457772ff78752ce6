using System;
using Calnoro.VME.Media;
using Calnoro.VME.Scripts.Baz;
using Calnoro.VME.Scripts.UI;
using Calnoro.VME.UI;
using MivoRia.Country;
using TMPro;
using UMP;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The scenes around the rooms: "Boot" and "Intro" in the build order, "Persistent" (managers that
/// outlive the rooms) and "UI" (toolbar, panels and menus; a room's UIManager loads it by its
/// Addressables key "UI"). The screen is 1920x1080, rectangles from the lower left.
/// </summary>
public static class SystemScenes
{
    public static void Register()
    {
        Host.RegisterScene("Boot", 0, () => Build.Add<NextScene>(Build.Obj("Boot"), "nextSceneName", ""));
        Host.RegisterScene("Intro", 1, BuildIntro);
        Host.RegisterScene("Persistent", -1, BuildPersistent);
        Host.RegisterScene("UI", -1, BuildUI);
    }

    static void BuildIntro()
    {
        var canvas = Area("Intro Canvas", null, 0, 0, 1920, 1080);
        var logos = new GameObject[3];
        for (int i = 0; i < logos.Length; i++)
        {
            logos[i] = Panel("Logo " + (i + 1), canvas.transform, 660, 340, 600, 400);
        }
        Build.Add<IntroAnimation>(Build.Obj("Intro Animation"), "logos", logos,
            "cg", canvas.AddComponent<CanvasGroup>(),
            "animationCurve", new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0)),
            "speedScale", 5f);
    }

    static void BuildPersistent()
    {
        // The fader covers the screen but draws nothing that a ray cast would hit.
        var fader = Area("Fader", null, 0, 0, 1920, 1080).AddComponent<CanvasGroup>();
        fader.alpha = 0;
        Build.Add<SceneController>(Build.Obj("Scene Controller"), "faderCanvasGroup", fader,
            "playerSaveData", Game.PlayerSaveData);
        Build.Add<DataResetter>(Build.Obj("Data Resetter"), "resettableScriptableObjects",
            new ResettableScriptableObject[] { Game.PlayerSaveData });
        // Present in Persistent too, where it does nothing.
        Build.Add<UIManager>(Build.Obj("UI Manager"), "uiSceneAssetReference", Build.Ref("UI"));
        Build.Add<AudioPlayerManager>(Build.Obj("Audio Player"));
        var video = Build.Obj("Video Player");
        Build.Add<VideoPlayerManager>(video, "ump", video.AddComponent<UniversalMediaPlayer>());
        Build.Add<TextDisplayManager>(Build.Obj("Text Display"));
        Build.Add<EventSystem>(Build.Obj("EventSystem"));
    }

    static void BuildUI()
    {
        var canvas = Area("UI Canvas", null, 0, 0, 1920, 1080);
        var main = Area("Main", canvas.transform, 0, 0, 1920, 1080);
        var toolbar = Panel("Toolbar", main.transform, 0, 0, 1920, 100);
        var back = Panel("Back", main.transform, 20, 10, 300, 80);

        // Room info: the toolbar's info button opens the panel, its close button hides it.
        var info = Panel("Room Info Panel", canvas.transform, 460, 240, 1000, 600);
        var column = Area("60%", Area("Content", info.transform, 460, 240, 1000, 600).transform, 500, 260, 600, 560);
        Build.Add<Text>(Area("Title", column.transform, 500, 720, 600, 100));
        Build.Add<Text>(Area("Description", column.transform, 500, 260, 600, 440));
        Click(Panel("Close Room Info", info.transform, 1300, 760, 140, 60), () => info.SetActive(false));
        info.SetActive(false);
        Build.Add<RoomInfoManager>(Build.Obj("Room Info"), "uiCanvas", canvas, "roomInfoPanel", info);
        var zoom = Build.Add<ZoomManager>(Build.Obj("Zoom"), "mainToolbar", toolbar, "backButton", back);
        Click(back, zoom.BackButtonClicked);

        // Audio: a default panel with the controls button, a control panel with playback and slider.
        var audioCanvas = Area("Audio UI Canvas", canvas.transform, 360, 10, 1200, 120);
        var defaultPanel = Panel("Audio Default Panel", audioCanvas.transform, 760, 10, 400, 120);
        var controlPanel = Panel("Audio Control Panel", audioCanvas.transform, 360, 10, 1200, 120);
        var audioSlider = Slide("Audio Slider", controlPanel.transform, 10);
        var audio = Build.Add<AudioUIManager>(Build.Obj("Audio UI"), "audioUICanvas", audioCanvas,
            "controlPanel", controlPanel, "defaultPanel", defaultPanel, "positionSlider", audioSlider);
        Click(Panel("Audio Controls", defaultPanel.transform, 780, 30, 360, 80), audio.ShowControlsPanel);
        Playback("Audio", controlPanel.transform, audio.PlayButton, audio.PauseButton, audio.StopButton, 10);
        audioSlider.onValueChanged.AddListener(_ => audio.PositionChanged());

        // Video: playback buttons and slider on one panel, above the audio UI's place.
        var videoCanvas = Panel("Video UI Canvas", canvas.transform, 360, 140, 1200, 120);
        var videoSlider = Slide("Video Slider", videoCanvas.transform, 140);
        var video = Build.Add<VideoUIManager>(Build.Obj("Video UI"), "videoUICanvas", videoCanvas,
            "positionSlider", videoSlider);
        Playback("Video", videoCanvas.transform, video.PlayButton, video.PauseButton, video.StopButton, 140);
        videoSlider.onValueChanged.AddListener(_ => video.PositionChanged());

        // Text: the focused exhibit's title and description on the right.
        var textCanvas = Panel("Text UI Canvas", canvas.transform, 1280, 160, 600, 800);
        Build.Add<TextUIManager>(Build.Obj("Text UI"), "textUICanvas", textCanvas,
            "title", Build.Add<TextMeshProUGUI>(Area("Text Title", textCanvas.transform, 1300, 860, 560, 80)),
            "description", Build.Add<TextMeshProUGUI>(Area("Text Description", textCanvas.transform, 1300, 180, 560, 660)));

        // The menus: one SceneChangeMenuButton per room, and per country into the Country Room.
        var locations = Panel("Locations Menu", canvas.transform, 560, 140, 800, 800);
        var countries = Panel("Countries Menu", canvas.transform, 560, 140, 800, 800);
        int row = 0;
        void MenuButton(GameObject menu, string name, string scene, string start, Country country)
        {
            float y = 780 - row++ * 100;
            var go = Panel(name, menu.transform, 600, y, 720, 80);
            var label = Build.Add<TextMeshProUGUI>(Area("Text", go.transform, 600, y, 720, 80));
            var button = Build.Add<SceneChangeMenuButton>(go, "scene", Build.Ref(scene), "locationsCanvas", locations,
                "countriesCanvas", countries, "country", country, "text", label, "startingLocation", start);
            Click(go, button.ChangeScene);
        }
        MenuButton(locations, "Foyer", "Foyer", "reception", null);
        MenuButton(locations, "Country Room", "Country Room", "DEFAULT", null);
        row = 0;
        // Read here, not in Register: the Country Room writer sets them after this Register runs.
        foreach (var country in CountryRoomScene.Countries ?? Array.Empty<Country>())
        {
            MenuButton(countries, country.countryName, "Country Room", "DEFAULT", country);
        }
        Click(Panel("Close Locations", locations.transform, 1200, 880, 140, 50), () => locations.SetActive(false));
        Click(Panel("Close Countries", countries.transform, 1200, 880, 140, 50), () => countries.SetActive(false));
        locations.SetActive(false);
        countries.SetActive(false);

        Click(Panel("Button (Locations)", toolbar.transform, 20, 10, 300, 80), () => locations.SetActive(true));
        Click(Panel("Button (Countries)", toolbar.transform, 340, 10, 300, 80), () => countries.SetActive(true));
        Click(Panel("Button (Room Info)", toolbar.transform, 660, 10, 300, 80), () => info.SetActive(true));

        Build.Add<FPSDisplay>(Build.Obj("FPS"));
    }

    /// <summary>A UI element's area on screen; nothing that a ray cast hits.</summary>
    static GameObject Area(string name, Transform parent, float x, float y, float w, float h)
    {
        var go = Build.Obj(name, parent);
        go.AddComponent<RectTransform>().screenRect = new Rect(x, y, w, h);
        return go;
    }

    /// <summary>An area with an Image, so a touch there is on UI.</summary>
    static GameObject Panel(string name, Transform parent, float x, float y, float w, float h)
    {
        var go = Area(name, parent, x, y, w, h);
        go.AddComponent<Image>();
        return go;
    }

    /// <summary>A Button whose onClick calls the method as the inspector's event list would.</summary>
    static void Click(GameObject go, UnityEngine.Events.UnityAction call)
    {
        go.AddComponent<Button>().onClick.AddListener(call);
    }

    /// <summary>A 0..1 slider to the right of the playback buttons.</summary>
    static Slider Slide(string name, Transform parent, float y)
    {
        return Panel(name, parent, 940, y + 40, 600, 40).AddComponent<Slider>();
    }

    /// <summary>Play, pause and stop buttons along a panel whose bottom is at y.</summary>
    static void Playback(string prefix, Transform panel, UnityEngine.Events.UnityAction play,
        UnityEngine.Events.UnityAction pause, UnityEngine.Events.UnityAction stop, float y)
    {
        Click(Panel(prefix + " Play", panel, 380, y + 20, 160, 80), play);
        Click(Panel(prefix + " Pause", panel, 560, y + 20, 160, 80), pause);
        Click(Panel(prefix + " Stop", panel, 740, y + 20, 160, 80), stop);
    }
}
