/*
 * Covers start-up and moving between rooms: the intro logo sequence, the additive loading of the
 * Persistent and UI scenes, room changes from the menus with their fade, where the player is
 * placed on arrival, savers that restore room state, the data reset, and the room info panel.
 * Tests load scenes directly or through Enter, then step time with Seconds, Frames or Until. Along
 * the way they watch the active scene name, SceneController's fader and events, and the saved
 * starting-position key. Change and SavedStart wrap the steps the tests repeat most: picking a
 * room from the Locations menu and waiting out the fade, and reading the saved start.
 */
using System.Collections.Generic;
using System.Linq;
using Calnoro.VME.Player;
using Calnoro.VME.Scripts.Baz;
using Calnoro.VME.UI;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>Boot, room bootstrap, room changes, room state and room info.</summary>
public class StartAndScenesTests : World
{
    static string Active => SceneManager.GetActiveScene().name;

    /// <summary>
    /// Found again on every read, so it follows the player after a room change.
    /// </summary>
    static PlayerMover Mover => Object.FindObjectOfType<PlayerMover>();

    /// <summary>Changes room through the Locations menu and waits until the fade has ended.</summary>
    static void Change(string room)
    {
        Program.Run("press Button (Locations)");
        Program.Run("press " + room);
        // The fade only counts as ended once the new room is active and the fader alpha has
        // returned to 0.
        Until(() => Active == room && SceneController.Instance.faderCanvasGroup.alpha == 0);
    }

    static string SavedStart()
    {
        // Stays null unless Load writes the starting-position key.
        string start = null;
        Game.PlayerSaveData.Load(PlayerMover.startingPositionKey, ref start);
        return start;
    }

    /// <summary>Distance from the y axis, which the roaming robot circles.</summary>
    static float Radius(Transform t) => new Vector3(t.position.x, 0, t.position.z).magnitude;

    static bool[] Shown(GameObject[] logos) => logos.Select(l => l.activeSelf).ToArray();

    [Fact]
    public void BootShowsTheLogosInTurnThenLoadsTheFoyer()
    {
        // Build index 0 is the Intro scene, as the next assert checks.
        SceneManager.LoadScene(0);
        Frames(1);
        Assert.Equal("Intro", Active);
        var intro = Object.FindObjectOfType<IntroAnimation>();
        // The logos field is read by name through Get.
        var logos = (GameObject[])Get(intro, "logos");
        Assert.Equal(new[] { true, false, false }, Shown(logos));
        // speedScale 5: a logo every second instead of every five, the Foyer after three.
        Seconds(1.5f);
        // At 1.5 s the second logo has joined the first, which is scaled to between 1.2 and 1.5
        // while the canvas group is still mostly visible.
        Assert.Equal(new[] { true, true, false }, Shown(logos));
        Assert.InRange(logos[0].transform.localScale.x, 1.2f, 1.5f);
        Assert.True(((CanvasGroup)Get(intro, "cg")).alpha > 0.5f);
        Seconds(1);
        Assert.True(logos[2].activeSelf);
        // The third logo is shown by 2.5 s and the Foyer loads between 2.5 and 3.1 s.
        Assert.Equal("Intro", Active);
        Seconds(0.6f);
        Assert.Equal("Foyer", Active);
    }

    [Fact]
    public void IntroAtScaleOneShowsOneLogoAtATimeAndNextSceneLoadsByName()
    {
        Enter("Foyer");
        var logos = new[] { Build.Obj("Logo 1"), Build.Obj("Logo 2"), Build.Obj("Logo 3") };
        // Three empty logos, a canvas group and a linear curve are all this intro gets; its
        // timings below are those of scale one.
        Build.Add<IntroAnimation>(Build.Obj("Intro Animation"), "logos", logos,
            "cg", Build.Obj("Intro Canvas").AddComponent<CanvasGroup>(), "animationCurve", new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1)));
        Seconds(2.5f);
        // At scale one only one logo shows at a time, each for five seconds: the first at 2.5 s,
        // the second at 7.5 s and the third at 12.5 s.
        Assert.Equal(new[] { true, false, false }, Shown(logos));
        Seconds(5);
        Assert.Equal(new[] { false, true, false }, Shown(logos));
        Seconds(5);
        Assert.Equal(new[] { false, false, true }, Shown(logos));
        Assert.Equal("Foyer", Active);
        Seconds(2.6f);
        // The Country Room loads between 12.5 and 15.1 s.
        Assert.Equal("Country Room", Active);

        var next = Build.Obj("Next");
        // Kept inactive while the field is set, so no Awake or OnEnable runs while it is empty;
        // once activated, the component loads the Foyer within a frame.
        next.SetActive(false);
        Build.Add<NextScene>(next, "nextSceneName", "Foyer");
        next.SetActive(true);
        Frames(1);
        Assert.Equal("Foyer", Active);
    }

    [Fact]
    public void ARoomLoadsPersistentAndUI()
    {
        SceneManager.LoadScene("Country Room");
        Frames(1);
        // Loading a room on its own brings in Persistent at once and UI shortly after, with one
        // SceneController and one RoomInfoManager.
        Assert.True(SceneManager.GetSceneByName("Persistent").isLoaded);
        Until(() => SceneManager.GetSceneByName("UI").isLoaded);
        Seconds(1);
        Assert.Single(Object.FindObjectsOfType<SceneController>());
        Assert.Single(Object.FindObjectsOfType<RoomInfoManager>());
    }

    [Fact]
    public void UIManagerLoadsOnlyTheMissingScenesAndNothingInsidePersistent()
    {
        SceneManager.LoadScene("Persistent");
        Seconds(1);
        // Persistent alone does not pull in UI; adding the Foyer does.
        Assert.False(SceneManager.GetSceneByName("UI").isLoaded);
        var controller = Object.FindObjectOfType<SceneController>();
        SceneManager.LoadScene("Foyer", LoadSceneMode.Additive);
        Until(() => SceneManager.GetSceneByName("UI").isLoaded);
        var info = Object.FindObjectOfType<RoomInfoManager>();
        SceneManager.LoadScene("Country Room", LoadSceneMode.Additive);
        Seconds(1);
        // Neither scene was loaded again (nor replaced).
        Assert.Same(controller, Object.FindObjectsOfType<SceneController>().Single());
        Assert.Same(info, Object.FindObjectsOfType<RoomInfoManager>().Single());
    }

    [Fact]
    public void AMenuButtonFadesToTheRoomAndStandsThePlayerOnItsStart()
    {
        Enter("Country Room");
        var fader = SceneController.Instance.faderCanvasGroup;
        // Each entry records the scene and, on unload, the fader alpha, so the order and timing of
        // events are checked together.
        var events = new List<string>();
        SceneController.Instance.BeforeSceneUnload += () => events.Add($"unload {Active} at {fader.alpha}");
        SceneController.Instance.AfterSceneLoad += () => events.Add($"load {Active}");
        Program.Run("press Button (Countries)");
        Program.Run("press Button (Locations)");
        var menus = new[] { Find<Image>("Locations Menu").gameObject, Find<Image>("Countries Menu").gameObject };
        Program.Run("press Foyer");
        // Pressing a room saves reception as the start straight away and closes both menus.
        Assert.Equal("reception", SavedStart());
        Assert.DoesNotContain(menus, m => m.activeSelf);
        Seconds(0.5f);
        // Half a second in, the fade is midway and nothing has been unloaded yet.
        Assert.InRange(fader.alpha, 0.3f, 0.7f);
        Assert.Empty(events);
        // A change asked for while the fade runs is ignored.
        SceneController.Instance.FadeAndLoadScene(Build.Ref("Country Room"));
        Until(() => fader.alpha == 0);
        // The Country Room is unloaded only at full opacity, then the Foyer loads, and the request
        // made during the fade adds no events.
        Assert.Equal(new[] { "unload Country Room at 1", "load Foyer" }, events);
        // The player stands where the reception start puts it.
        Assert.Equal(new Vector3(0, 0, -1.5f), Mover.transform.position);
    }

    [Fact]
    public void MenuButtonsLabelSetCountryAndSaveEvenAnEmptyStart()
    {
        Enter("Foyer");
        Program.Run("press Button (Locations)");
        var foyer = Find<SceneChangeMenuButton>("Foyer");
        // The button's label shows its room name, read from its text field.
        Assert.Equal("Foyer", ((TMP_Text)Get(foyer, "text")).text);
        Program.Run("press Button (Countries)");
        Program.Run("press Germany");
        Until(() => Active == "Country Room" && SceneController.Instance.faderCanvasGroup.alpha == 0);
        // Countries[1] is the country that pressing Germany selects, and PlayerData must hold that
        // same instance.
        var germany = CountryRoomScene.Countries[1];
        Assert.Same(germany, PlayerData.Instance.currentCountry);
        // A country button saves DEFAULT as the start.
        Assert.Equal("DEFAULT", SavedStart());

        Program.Run("press Button (Locations)");
        // An empty startingLocation is saved as it is, and the country chosen earlier carries over
        // into the Foyer.
        Build.Set(Find<SceneChangeMenuButton>("Foyer"), "startingLocation", "");
        Program.Run("press Foyer");
        Assert.Equal("", SavedStart());
        Until(() => Active == "Foyer");
        Assert.Same(germany, PlayerData.Instance.currentCountry);
    }

    [Fact]
    public void PlayerMoverStandsOnANamedMarkerOrDefaultAndStaysForAnEmptyName()
    {
        Enter("Foyer");
        // A start named Balcony at (2, 0, 3), facing yaw 90.
        Build.Marker("Balcony", new Vector3(2, 0, 3), 90);
        PlayerMover Arrive(string start)
        {
            // Saves the start key, then builds a new player at (5, 0, 5) and gives it three frames
            // to place itself.
            Game.PlayerSaveData.Save(PlayerMover.startingPositionKey, start);
            var player = Build.Player(new Vector3(5, 0, 5));
            Frames(3);
            return player;
        }
        var placed = Arrive("Balcony");
        Assert.Equal(new Vector3(2, 0, 3), placed.transform.position);
        Assert.Equal(90, placed.transform.rotation.eulerAngles.y, 3);
        // An unknown name falls back to the default start (0, 0, -6); an empty name leaves the
        // player where it was built.
        Assert.Equal(new Vector3(0, 0, -6), Arrive("Nowhere").transform.position);
        Assert.Equal(new Vector3(5, 0, 5), Arrive("").transform.position);
    }

    [Fact]
    public void SaversBringTheRoomStateBack()
    {
        Enter("Foyer");
        var robot = Find<PositionSaver>("Room State").transformToSave;
        var sculpture = Find<RotationSaver>("Room State").transformToSave;
        var decal = Find<GameObjectActivitySaver>("Room State").gameObjectToSave;
        // All three saved things are changed and the agent is switched off before leaving the
        // room.
        robot.position = new Vector3(-8, 0, 0);
        sculpture.rotation = Quaternion.Euler(90, 0, 0);
        decal.SetActive(false);
        Mover.agent.enabled = false;
        Change("Country Room");
        Program.Run("press Button (Locations)");
        Program.Run("press Foyer");
        // The frame the savers start: PlayerMover turns the agent back on when it stands the player.
        Until(() => Object.FindObjectsOfType<Saver>().Any(s => Get(s, "key") != null));
        Assert.False(Mover.agent.enabled);
        robot = Find<PositionSaver>("Room State").transformToSave;
        // The robot circles the origin and the sculpture turns about its up axis.
        Assert.Equal(8, Radius(robot), 3);
        // Euler (90, 0, 0) tips the up axis onto +z, so up.z of 1 means the saved rotation came
        // back.
        Assert.Equal(1, Find<RotationSaver>("Room State").transformToSave.up.z, 3);
        Assert.False(Find<GameObjectActivitySaver>("Room State").gameObjectToSave.activeSelf);
    }

    [Fact]
    public void DataResetterEmptiesTheSaveDataAndSaversWithoutEntriesLeaveTheState()
    {
        // Entries are saved under the savers' keys before entering; the resetter empties both
        // lists, so the robot keeps its default radius of 3.5 and the decal stays active.
        Game.PlayerSaveData.Save("Roaming RobotUnityEngine.Transformfoyer-robot", new Vector3(-8, 0, 0));
        Game.PlayerSaveData.Save("Decal AUnityEngine.GameObjectfoyer-decal", false);
        Enter("Foyer");
        Assert.Empty(Game.PlayerSaveData.vector3KeyValuePairLists.keys);
        Assert.Empty(Game.PlayerSaveData.boolKeyValuePairLists.keys);
        var robot = Find<PositionSaver>("Room State").transformToSave;
        Assert.Equal(3.5f, Radius(robot), 3);
        Assert.True(Find<GameObjectActivitySaver>("Room State").gameObjectToSave.activeSelf);
        Assert.True(Mover.agent.enabled);
    }

    [Fact]
    public void RoomInfoFillsThePanelShowsTheButtonAndOpensAfterFiveSeconds()
    {
        SceneManager.LoadScene("Foyer");
        Until(() => SceneManager.GetSceneByName("UI").isLoaded);
        // The roomInfoPanel field is read by name through Get.
        var panel = (GameObject)Get(Object.FindObjectOfType<RoomInfoManager>(), "roomInfoPanel");
        Frames(1);
        // The Foyer's info fills the panel's title and description texts.
        Assert.EndsWith("Welcome Pavilion", panel.transform.Find("Content/60%/Title").GetComponent<Text>().text);
        Assert.StartsWith("以观看Valora", panel.transform.Find("Content/60%/Description").GetComponent<Text>().text);
        Assert.True(Find<Button>("Button (Room Info)").gameObject.activeSelf);
        Seconds(4.8f);
        // The panel opens between 4.8 and 5.1 s after the frame above.
        Assert.False(panel.activeSelf);
        Seconds(0.3f);
        Assert.True(panel.activeSelf);
    }

    [Fact]
    public void RoomInfoButtonHidesWithoutInfoAndShowsAgainWithIt()
    {
        Enter("Foyer", 0);
        var button = Find<Button>("Button (Room Info)").gameObject;
        var panel = (GameObject)Get(Object.FindObjectOfType<RoomInfoManager>(), "roomInfoPanel");
        Change("Country Room");
        // In the Country Room the info button is hidden.
        Assert.False(button.activeSelf);
        float loaded = 0;
        // The time of the next load is recorded so the panel's delay can be measured from it.
        SceneController.Instance.AfterSceneLoad += () => loaded = Time.time;
        Change("Foyer");
        Assert.True(button.activeSelf);

        // The first Foyer's pending display is dropped on leaving: the panel opens 5 s after the
        // latest load, and leaving the room closes it.
        Until(() => panel.activeSelf);
        // 5 s after the latest load, within 0.1 s, and not 5 s after the first Foyer load.
        Assert.Equal(5f, Time.time - loaded, 0.1f);
        Change("Country Room");
        // Leaving the room closes the open panel.
        Assert.False(panel.activeSelf);
    }
}
