using System.Linq;
using System.Threading;
using System.Net;
using System.Net.Http;
using Calnoro.VME.Media;
using Calnoro.VME.Player;
using Calnoro.VME.Scripts.UI;
using Calnoro.VME.UI;
using TMPro;
using UMP;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Touch and zoom, posters, video, audio, text and documents in the example's Foyer (and the
/// Country Room's PDF pods), driven by the example's typed commands.
/// </summary>
public class ExhibitTests : World
{
    const string VideoHost = "http://assets.media-host.example/";

    [Fact]
    public void TapZoomsOntoAnExhibitAndBackReturns()
    {
        Foyer("Start reception");
        var start = Mover.transform.position;
        TapOn("Poster");
        Assert.Equal("Poster", TouchableObject.lastTouched.name);
        Assert.True(UI<ZoomManager>("backButton").activeSelf);
        Assert.False(UI<ZoomManager>("mainToolbar").activeSelf);

        // 1 unit (the poster's width) in front of it and 0.6 below its centre.
        Seconds(3);
        Assert.Equal(PlayerMover.StatusState.ZOOMED, Mover.status);
        Near(new Vector3(-1.6f, 0.8f, -0.5f), Mover.transform.position);
        Assert.False(Mover.agent.enabled);

        Run("press Back");
        Seconds(2);
        Assert.Equal(PlayerMover.StatusState.STOPPED, Mover.status);
        Near(start, Mover.transform.position, 0);
        Assert.True(Mover.agent.enabled);
        Assert.False(UI<ZoomManager>("backButton").activeSelf);
        Assert.True(UI<ZoomManager>("mainToolbar").activeSelf);

        // A room change while zoomed (the menu open beside the video) releases the focus and the
        // video's player listeners, and the new room shows the toolbar.
        var video = Find<VideoHandler>("Video");
        Run("press Button (Locations)");
        TapOn("Video");
        Run("press Country Room");
        Until(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Country Room");
        Assert.Null(TouchableObject.lastTouched);
        var paused = (System.Delegate)Get(Ump.EventManager, "PlayerPausedListener");
        Assert.False(paused != null && paused.GetInvocationList().Any(d => d.Target == (object)video));
        Assert.True(UI<ZoomManager>("mainToolbar").activeSelf);
        Assert.False(UI<ZoomManager>("backButton").activeSelf);
    }

    [Fact]
    public void ZoomingOnToTheNextExhibitKeepsTheFirstReturnPoint()
    {
        Foyer("Start reception");
        var start = Mover.transform.position;
        TapOn("Poster");
        // The video is still within reach while the view flies to the poster.
        TapOn("Video");
        Assert.Equal("Video", TouchableObject.lastTouched.name);
        Seconds(3);
        Near(new Vector3(1.6f, 0.7f, -1.1f), Mover.transform.position);

        Run("press Back");
        Seconds(2);
        Near(start, Mover.transform.position, 0);
    }

    [Fact]
    public void OnlyExhibitsWithinThreeUnitsTakeTouchesAndTheirIconsFade()
    {
        Foyer("Start reception");
        // 2.92 units: fading between 2.5 and 3.5; 5.85 units: gone. The icon faces the player.
        Assert.Equal(0.58, Icon("Poster").color.a, 2);
        Assert.Equal(0f, Icon("Audio").color.a);
        var icon = Icon("Poster").transform;
        Near((Mover.transform.position - icon.position).normalized, icon.forward, 0.05f);

        // Zoomed 1.17 units away: fading toward the player between 2 units and 1.
        TapOn("Poster");
        Seconds(3);
        Assert.Equal(0.17, Icon("Poster").color.a, 2);
        Run("press Back");
        Seconds(2);

        // The audio takes no touch from here: the tap goes through to the wall behind it.
        TapOn("Audio");
        Assert.Equal("Poster", TouchableObject.lastTouched.name);
        Assert.Equal(PlayerMover.StatusState.MOVING, Mover.status);
    }

    [Fact]
    public void PosterSharpensAsThePlayerComesNearAndEditorToolsLoadOrClearAll()
    {
        // 6.8 units from the door: medium resolution (within 8); zoomed in: high (within 2).
        Enter("Foyer", 0);
        Until(() => Width("Poster") == 32);
        Walk("Start reception");
        TapOn("Poster");
        Until(() => Width("Poster") == 64);
        Run("press Back");
        Until(() => Width("Poster") == 32);

        Run("posters clear");
        Seconds(0.5f);
        Assert.Null(Find<Renderer>("Poster").sharedMaterial.mainTexture);
        Run("posters all");
        Until(() => Width("Poster") == 32);
    }

    [Fact]
    public void PosterRangesScaleFallBackAndClearAndA404ChangesNothing()
    {
        Enter("Foyer", 0);
        var full = Poster("welcome.jpg", 1, true, 1);
        var noHiRes = Poster("welcome.jpg", 1, false, 1);
        // A tenth of the ranges: 5 units is beyond medium (0.8) but within low (10).
        var scaled = Poster("welcome.jpg", 0.1f, true, 5);
        var missing = Poster("missing.jpg", 1, true, 1);
        Until(() => Width(full) == 64 && Width(noHiRes) == 32 && Width(scaled) == 8);
        // Time for any further download to land: none comes.
        Thread.Sleep(300);
        Seconds(0.5f);
        Assert.Equal(32, Width(noHiRes));
        Assert.Equal(8, Width(scaled));
        Assert.Null(missing.GetComponent<Renderer>().sharedMaterial.mainTexture);
        Assert.Contains(log, m => m.Contains("Status Code: 404"));

        // As the player leaves: medium beyond 2 units, low beyond 8, cleared beyond 100.
        full.transform.position = Mover.transform.position + new Vector3(0, 0, 5);
        Until(() => Width(full) == 32);
        full.transform.position = Mover.transform.position + new Vector3(0, 0, 50);
        Until(() => Width(full) == 8);
        full.transform.position = Mover.transform.position + new Vector3(0, 0, 150);
        Until(() => Width(full) == 0);
        Assert.Same(full.defaultMaterial, full.GetComponent<Renderer>().sharedMaterial);

        // A request that fails (the network is down) is made again as the player comes near.
        var proxy = HttpClient.DefaultProxy;
        HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:1");
        int before = log.Count;
        var far = Poster("welcome.jpg", 1, true, 50);
        Until(() => log.Skip(before).Any(m => m.Contains("Request Finished with Error")));
        HttpClient.DefaultProxy = proxy;
        far.transform.position = Mover.transform.position + new Vector3(0, 0, 5);
        Until(() => Width(far) == 32);
    }

    [Fact]
    public void VideoPlaysOnItsScreensWithControlsAndKeepsItsLastFrame()
    {
        Foyer("Start reception");
        var video = Find<VideoHandler>("Video");
        Until(() => Width("Video") == 16);
        TapOn("Video");
        Until(() => Ump.Length > 0);
        Assert.Equal(VideoHost + "videos/foyer/welcome_,8,00k.mp4.urlset/master.m3u8", Ump.Path);
        Assert.Equal(new[] { "Video", "Video Screen 2" }, Ump.RenderingObjects.Select(o => o.name));
        Assert.Equal(640, Width("Video Screen 2"));
        Assert.True(UI<VideoUIManager>("videoUICanvas").activeSelf);

        Run("press Video Pause");
        Assert.False(Ump.IsPlaying);
        Run("press Video Stop");
        Assert.Equal(0, Ump.Position);
        Run("press Video Play");
        Until(() => Ump.IsPlaying && Ump.Length > 0);
        Run("slide Video Slider 0.5");
        Seconds(1);
        Assert.InRange(Ump.Position, 0.53f, 0.54f);
        Assert.Equal(Ump.Position, Find<Slider>("Video Slider").value);

        // Losing focus pauses, saves the position and keeps a copy of the frame on the screens.
        var frame = Find<Renderer>("Video").sharedMaterial.mainTexture;
        Run("press Back");
        Assert.False(Ump.IsPlaying);
        Assert.Equal(Ump.Position, video.lastPosition);
        var kept = Find<Renderer>("Video").sharedMaterial.mainTexture;
        Assert.NotSame(frame, kept);
        Assert.Equal(640, kept.width);
        Assert.Same(kept, Find<Renderer>("Video Screen 2").sharedMaterial.mainTexture);
    }

    [Fact]
    public void VideoZonePlaysWhileThePlayerStandsInIt()
    {
        Enter("Foyer", 1.2f);
        // Anything but the player leaves the zone alone.
        var visitor = Build.Box("Visitor", null, new Vector3(-3.5f, 0.5f, 2.5f), Vector3.one * 0.5f);
        Frames(3);
        Assert.Null(Ump.Path);
        Object.Destroy(visitor);

        Walk("Video Zone");
        Until(() => Ump.Length > 0);
        Assert.Equal(VideoHost + "videos/foyer/zone_,8,00k.mp4.urlset/master.m3u8", Ump.Path);
        Assert.Equal("Video Zone Screen", Assert.Single(Ump.RenderingObjects).name);
        Assert.True(Ump.IsPlaying);
        Assert.Null(TouchableObject.lastTouched);

        // Out of the zone: the floor ahead.
        Run("tap 960 200");
        Seconds(1.5f);
        Assert.False(Ump.IsPlaying);
        Assert.True(Find<VideoTriggerHandler>("Video Zone").lastPosition > 0);
    }

    [Fact]
    public void VideoPathsThumbnailsAndPlayerErrors()
    {
        Enter("Foyer", 1.2f);
        // Qualities in their fixed order; an external URL wins; without a file there is no path.
        var video = Find<VideoHandler>("Video");
        video.quality1920x1080 = video.quality842x480 = true;
        Assert.Equal(VideoHost + "videos/foyer/welcome_,8,14,50,00k.mp4.urlset/master.m3u8", video.GetPath());
        video.externalUrl = "https://stream.example/live.m3u8";
        Assert.Equal("https://stream.example/live.m3u8", video.GetPath());
        video.externalUrl = video.urlFile = "";
        Assert.Null(video.GetPath());

        // A video without files: its thumbnail is a 404, and the player reports an error and stops.
        Build.Add<VideoHandler>(Build.Box("Broken Video", null, new Vector3(1.5f, 1.5f, -4), new Vector3(1.6f, 0.9f, 0.05f), 9, 180),
            "urlFolder", "foyer/", "urlFile", "missing");
        Until(() => log.Any(m => m.StartsWith("Could not display video thumbnail: " + VideoHost + "storage/en/videos/foyer/missing_800k.jpg")));
        Seconds(1);
        TapOn("Broken Video");
        Until(() => log.Contains("Could not play video"));
        Assert.False(Ump.IsPlaying);
    }

    [Fact]
    public void VideoResumesOnlyFromSavedPositionsStrictlyWithin()
    {
        Foyer("Start reception");
        var video = Find<VideoHandler>("Video");
        video.lastPosition = 0.5f;
        TapOn("Video");
        Until(() => Ump.Length > 0);
        Assert.InRange(Ump.Position, 0.5f, 0.51f);

        // Focusing the same handler again only resumes: no pause, no reload.
        int pauses = 0;
        Ump.EventManager.PlayerPausedListener += () => pauses++;
        Object.FindObjectOfType<VideoPlayerManager>().OnFocus(video);
        Assert.True(Ump.IsPlaying);
        Assert.Equal(0, pauses);

        // A stop at the end clears the saved position.
        Run("slide Video Slider 0.99");
        Seconds(1);
        Assert.False(Ump.IsPlaying);
        Assert.Equal(0, video.lastPosition);

        // A saved position of 1 plays from the start.
        Run("press Back");
        Seconds(2);
        video.lastPosition = 1;
        TapOn("Video");
        Until(() => Ump.Length > 0);
        Assert.InRange(Ump.Position, 0f, 0.01f);
    }

    [Fact]
    public void VideoUIShowsOnZoomOnlyWhileAVideoHasThePlayer()
    {
        Foyer("Start reception");
        TapOn("Video");
        Assert.True(UI<VideoUIManager>("videoUICanvas").activeSelf);

        // The poster is still within reach while the view flies to the video: the video loses
        // focus and pauses, and the new touch hides its UI, which the zoom onto the poster leaves hidden.
        TapOn("Poster");
        Assert.Equal("Poster", TouchableObject.lastTouched.name);
        Assert.Null(Object.FindObjectOfType<VideoPlayerManager>().currentHandler);
        Assert.False(Ump.IsPlaying);
        Assert.False(UI<VideoUIManager>("videoUICanvas").activeSelf);

        // The stream opens after the focus went: no handler takes its buffering event, and no error.
        Until(() => Ump.Length > 0);
        Assert.DoesNotContain(log, m => m.Contains("Exception"));
    }

    [Fact]
    public void AudioLoadsOnFocusAndPlaysWithItsControls()
    {
        Foyer("Rug A");
        TapOn("Audio");
        Until(() => Source.clip);
        Assert.Equal("foyer-welcome", Source.clip.name);
        Assert.True(UI<AudioUIManager>("audioUICanvas").activeSelf);

        Run("press Audio Controls");
        Assert.True(Source.isPlaying);
        Seconds(1);
        Assert.Equal(Source.time / Source.clip.length, Find<Slider>("Audio Slider").value, 0.02);
        Run("slide Audio Slider 0.5");
        Assert.Equal(0.5 * Source.clip.length, Source.time, 1);
        Run("press Audio Pause");
        Assert.False(Source.isPlaying);
        Run("press Audio Play");
        Assert.True(Source.isPlaying);
        Run("press Audio Stop");
        Assert.False(Source.isPlaying);
        Assert.Equal(0, Source.time);

        // Unzoom pauses and hides.
        Run("press Audio Play");
        Run("press Back");
        Assert.False(Source.isPlaying);
        Assert.False(UI<AudioUIManager>("audioUICanvas").activeSelf);

        // The clip stays held, but a zoom onto another exhibit shows no audio UI.
        Seconds(2);
        TapOn("Text");
        Assert.False(UI<AudioUIManager>("audioUICanvas").activeSelf);
    }

    [Fact]
    public void AudioKeepsOneClipPerFileAndShowsNoUIWithoutAFile()
    {
        Foyer("Rug A");
        TapOn("Audio");
        Until(() => Source.clip);
        var clip = Source.clip;
        Run("press Back");
        Seconds(2);
        TapOn("Audio");
        Seconds(1);
        Assert.Same(clip, Source.clip);
        Run("press Back");
        Seconds(2);

        // Another file drops the clip; no file means no valid source and no audio UI.
        Walk("Rug B");
        TapOn("Audio (No File)");
        Assert.Null(Source.clip);
        Assert.False(Object.FindObjectOfType<AudioPlayerManager>().currentHandlerHasValidSource);
        Assert.Contains("URL empty", log);
        Assert.False(UI<AudioUIManager>("audioUICanvas").activeSelf);

        // Turned about, the audio is in reach again: its file loads anew.
        Run("press Back");
        Seconds(2);
        Run("drag 1920 540 0 540");
        TapOn("Audio");
        Until(() => Source.clip);
        Assert.NotSame(clip, Source.clip);

        // A download that lands after the focus moved on (to the audio without a file) is dropped.
        var noFile = Find<AudioHandler>("Audio (No File)");
        noFile.Touched();
        Find<AudioHandler>("Audio").Touched();
        noFile.Touched();
        Thread.Sleep(300);
        Seconds(1);
        Assert.Null(Source.clip);

        // A folder goes between the podcasts' path and the file.
        noFile.urlFolder = "foyer/";
        noFile.urlFile = "a.ogg";
        Assert.Equal("http://assets.example/storage/en/event/podcasts/foyer/a.ogg", noFile.GetPath());
    }

    [Fact]
    public void FailedAudioDownloadIsLogged()
    {
        Foyer("Rug A");
        // The network goes down (Game.Setup points the next test at the asset server again).
        HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:1");
        int before = log.Count;
        TapOn("Audio");
        Until(() => log.Skip(before).Any(m => m.Contains("refused")));
        Assert.Null(Source.clip);
    }

    [Fact]
    public void TextShowsTheFocusedExhibitsTitleAndDescriptionOnZoom()
    {
        Foyer("Rug A");
        TapOn("Text");
        Assert.True(UI<TextUIManager>("textUICanvas").activeSelf);
        Assert.Equal("Welcome to the Virtual Exhibition", Find<TMP_Text>("Text Title").text);
        Assert.StartsWith("Walk up to an exhibit and touch it", Find<TMP_Text>("Text Description").text);
        Run("press Back");
        Assert.False(UI<TextUIManager>("textUICanvas").activeSelf);
        Seconds(2);

        // A new touch (as a tap sends it: on screen the audio lies under the text UI) hides it,
        // and the text, having lost focus, does not show again on the zoom onto the audio.
        TapOn("Text");
        Find<AudioHandler>("Audio").Touched();
        Assert.Null(Object.FindObjectOfType<TextDisplayManager>().currentHandler);
        Assert.False(UI<TextUIManager>("textUICanvas").activeSelf);

        // Touched within a second of the room's start, before its manager is found: no error.
        Enter("Foyer", 0.1f);
        Find<TextHandler>("Text").Touched();
    }

    [Fact]
    public void DownloadsAndPdfPodsHandTheirUrlsToThePlatform()
    {
        Foyer("Rug B");
        TapOn("Download");
        Assert.Equal(new[] { "http://assets.example/storage/en/event/documents/foyer-floor-plan.pdf" }, Application.openedUrls);

        Enter("Country Room", 1.2f);
        TapOn("OpCo PDF 1");
        Assert.Equal("http://assets.example/mivoria/country-rooms/opcos/fr-OpCo-1.pdf", Application.openedUrls.Last());
    }

    static PlayerMover Mover => Object.FindObjectOfType<PlayerMover>();

    static UniversalMediaPlayer Ump => Object.FindObjectOfType<UniversalMediaPlayer>();

    static AudioSource Source => Object.FindObjectOfType<AudioPlayerManager>().GetComponent<AudioSource>();

    static void Run(string command) => Program.Run(command);

    /// <summary>Enters the Foyer at DEFAULT (0, 0, -6) and maybe walks to a spot.</summary>
    static void Foyer(string spot = null)
    {
        Enter("Foyer", 1.2f);
        if (spot != null)
        {
            Walk(spot);
        }
    }

    static void Walk(string spot)
    {
        TapOn(spot);
        for (int i = 0; i < 300 && Mover.status == PlayerMover.StatusState.MOVING; i++)
        {
            Frames(1);
        }
    }

    /// <summary>Taps an object, closing the room info first if it shows (it covers the screen's middle).</summary>
    static void TapOn(string name)
    {
        if (UI<RoomInfoManager>("roomInfoPanel").activeSelf)
        {
            Run("press Close Room Info");
        }
        Run("tapon " + name);
    }

    /// <summary>A UI object that a manager holds (shown or hidden).</summary>
    static GameObject UI<T>(string field) where T : Component => (GameObject)Get(Object.FindObjectOfType<T>(), field);

    static SpriteRenderer Icon(string exhibit) => Find<Transform>(exhibit).GetComponentsInChildren<SpriteRenderer>().Single();

    static int Width(string name) => Width(Find<Renderer>(name));

    static int Width(Component poster)
    {
        var texture = poster.GetComponent<Renderer>().sharedMaterial.mainTexture;
        return texture ? texture.width : 0;
    }

    /// <summary>A poster of the Foyer's folder, straight ahead of the player.</summary>
    static PosterHandler Poster(string file, float rangeMultiplier, bool showHiRes, float distance)
    {
        var go = Build.Box("Test Poster", null, Mover.transform.position + new Vector3(0, 0, distance), Vector3.one);
        return Build.Add<PosterHandler>(go, "urlFolder", "foyer/", "urlFile", file, "resRangeMultipler", rangeMultiplier,
            "showHiRes", showHiRes, "defaultMaterial", Build.Mat());
    }

    static void Near(Vector3 expected, Vector3 actual, float within = 0.01f)
    {
        Assert.True(Vector3.Distance(expected, actual) <= within, $"{actual} is not within {within} of {expected}");
    }
}
