/*
 * Drives the player's movement in the Foyer through simulated input and checks the results. xUnit
 * builds a new instance for every test, so the constructor enters the Foyer and picks up the
 * PlayerMover and the main camera before each one. Input comes from Program.Run command strings
 * such as drag, tap and tapon, or from Touch, which sets one touch and advances a frame. The tests
 * then step frames or seconds and read the camera rotation, the head height, the mover's status,
 * position and agent, and the active scene. FloorAt predicts where a tap lands and
 * WalkUntilStopped waits for a walk to end.
 */
using System.Linq;
using Calnoro.VME.Player;
using Calnoro.VME.Scripts.Baz;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Calnoro.VME.Player.PlayerMover.StatusState;

/// <summary>Looking around, walking, the escalator, the portal and the doors in the Foyer.</summary>
public class MovingTests : World
{
    /// <summary>
    /// Found only after Enter has run, so it is the mover in the Foyer; every test reads its
    /// status, transform or agent.
    /// </summary>
    readonly PlayerMover mover;
    /// <summary>
    /// Main camera transform: its local rotation is the look direction and its local y is the head
    /// height, which is 1 at rest.
    /// </summary>
    readonly Transform eye;

    public MovingTests()
    {
        Enter("Foyer");
        mover = Object.FindObjectOfType<PlayerMover>();
        eye = Camera.main.transform;
    }

    /// <summary>Where a tap at that screen point meets the floor, seen from where the player stands.</summary>
    static Vector3 FloorAt(float x, float y)
    {
        // The hit is not checked; if the ray misses, hit keeps its default value and the result is
        // Vector3.zero.
        Physics.Raycast(Camera.main.ScreenPointToRay(new Vector3(x, y, 0)), out RaycastHit hit);
        return hit.point;
    }

    void WalkUntilStopped()
    {
        // Waits at most 300 frames; the assert below fails the test if the player has not stopped
        // by then.
        for (int i = 0; i < 300 && mover.status != STOPPED; i++)
        {
            Frames(1);
        }
        Assert.Equal(STOPPED, mover.status);
    }

    static void Touch(TouchPhase phase, float x, float y)
    {
        // Only finger 0, and one phase per call plus a frame, so a gesture is built from
        // successive calls in Began, Moved, Ended order.
        Input.SetTouches(new[] { new Touch { fingerId = 0, position = new Vector2(x, y), phase = phase } });
        Frames(1);
    }

    [Fact]
    public void ADragTurnsTheViewAndTheMirrorCameraFollows()
    {
        var start = mover.transform.position;
        Program.Run("drag 960 300 1200 460");
        // 240 of 1920 pixels turn 22.5 degrees left; 160 of 1080 tilt 13.33 degrees.
        Assert.Equal(337.5f, eye.localRotation.eulerAngles.y, 2);
        // A full screen width turns 180 degrees and a full height tilts 90, and a drag to the
        // right turns left: the yaw of 337.5 is -22.5 wrapped into 0 to 360.
        Assert.Equal(13.33f, eye.localRotation.eulerAngles.x, 2);
        var mirror = Find<Camera>("Mirror Camera").transform;
        // Forward vectors are compared instead of Euler angles; a distance of 0 means both cameras
        // look the same way.
        Assert.Equal(0, Vector3.Distance(eye.forward, mirror.forward), 4);
        Assert.Equal(eye.position, mirror.position);
        // The release after a drag is no tap.
        Assert.Equal(STOPPED, mover.status);
        Assert.Equal(start, mover.transform.position);
    }

    [Fact]
    public void TiltIsHeldTouchesTurnAndTouchesOnUIDoNothing()
    {
        // 2700 pixels upward would be 225 degrees, so the pitch must be clamped at straight down
        // (forward.y -1); the next drag of 4000 pixels down clamps at straight up.
        Program.Run("drag 960 300 960 3000");
        Assert.Equal(-1, eye.forward.y, 3);
        Program.Run("drag 960 1000 960 -3000");
        Assert.Equal(1, eye.forward.y, 3);
        // Exactly 1080 pixels, a full 90 degrees, brings the view from straight up back to level.
        Program.Run("drag 960 200 960 1280");
        Assert.Equal(0, eye.forward.y, 3);

        // The vertical drags left the yaw at 0, so the same 240-pixel sideways drag sent as raw
        // touches must also land on 337.5.
        Touch(TouchPhase.Began, 960, 300);
        Touch(TouchPhase.Moved, 1200, 300);
        Touch(TouchPhase.Ended, 1200, 300);
        Frames(1);
        Assert.Equal(337.5f, eye.localRotation.eulerAngles.y, 2);

        // The toolbar lies along the bottom of the screen.
        var look = eye.localRotation;
        // Both commands start at y 50, inside the toolbar, so neither turns the view nor starts a
        // walk, and the player stays at the Foyer start (0, 0, -6).
        Program.Run("drag 960 50 1400 300");
        Program.Run("tap 960 50");
        Assert.Equal(look.eulerAngles, eye.localRotation.eulerAngles);
        Assert.Equal(STOPPED, mover.status);
        Assert.Equal(new Vector3(0, 0, -6), mover.transform.position);
    }

    [Fact]
    public void ATapWalksThereStopsOnTheSpotAndTheHeadBobsOnTheWay()
    {
        // The agent halts short of the spot; the player creeps on and snaps onto it.
        mover.agent.stoppingDistance = 0.2f;
        // Read before the tap and from the same screen point, so it is the exact spot the walk has
        // to end on.
        var spot = FloorAt(960, 200);
        Program.Run("tap 960 200");
        Assert.Equal(MOVING, mover.status);
        bool bobbed = false;
        // Samples the head height for at most 60 frames while moving; any frame where it is away
        // from 1 counts as a bob.
        for (int i = 0; i < 60 && mover.status == MOVING; i++)
        {
            bobbed |= eye.localPosition.y != 1;
            Frames(1);
        }
        Assert.True(bobbed);
        WalkUntilStopped();
        // One more frame after stopping lets the snap onto the spot and the head reset settle
        // before the exact comparisons.
        Frames(1);
        Assert.Equal(spot, mover.transform.position);
        Assert.Equal(1, eye.localPosition.y);
    }

    [Fact]
    public void FlightGoesAtItsSpeedAndWalkOrdersAreDroppedWhileFlyingOrZoomed()
    {
        var end = new Vector3(0, 0, -3);
        mover.FastTrackTo(end, 2);
        Seconds(1);
        // The second argument acts as a speed: after one second 2 of the 3 units from (0, 0, -6)
        // to (0, 0, -3) are covered.
        Assert.Equal(2, Vector3.Distance(new Vector3(0, 0, -6), mover.transform.position), 3);
        Assert.False(mover.agent.enabled);
        Assert.Equal(1, eye.localPosition.y);
        // A tap during flight is dropped; the status stays FLYING, and one more second flies the
        // last unit and turns the agent back on.
        Program.Run("tap 960 200");
        Assert.Equal(FLYING, mover.status);
        Seconds(1);
        Assert.Equal(STOPPED, mover.status);
        Assert.Equal(end, mover.transform.position);
        Assert.True(mover.agent.enabled);

        // The portal touched in flight is dropped with its walk: a later walk does not run it.
        mover.FastTrackTo(new Vector3(0, 0, -2), 2);
        Program.Run("tapon Portal");
        Seconds(1);
        Program.Run("tap 960 200");
        WalkUntilStopped();
        // A yaw of 0 and the Foyer still active show that neither the turn toward the portal nor
        // the scene change ran.
        Assert.Equal(0, mover.transform.rotation.eulerAngles.y);
        Seconds(1);
        Assert.Equal("Foyer", SceneManager.GetActiveScene().name);

        // During a zoom a tap starts no walk; the status is ZOOMING or ZOOMED depending on how far
        // the zoom has got.
        mover.ZoomTo(Find<Transform>("Poster"), new Vector3(0, 1, 0));
        Program.Run("tap 960 200");
        Assert.Contains(mover.status, new[] { ZOOMING, ZOOMED });
    }

    [Fact]
    public void TheEscalatorFliesThePlayerToItsEnd()
    {
        Program.Run("tapon Escalator");
        // Waits up to 150 frames for the walk to the escalator to turn into flight.
        for (int i = 0; i < 150 && mover.status != FLYING; i++)
        {
            Frames(1);
        }
        Assert.Equal(FLYING, mover.status);
        Seconds(1);
        Assert.Equal(1, eye.localPosition.y);
        WalkUntilStopped();
        Assert.Equal(Find<Transform>("Escalator End").position, mover.transform.position);
        Assert.True(mover.agent.enabled);
    }

    [Fact]
    public void OnlyThePlayerSetsTheEscalatorOff()
    {
        // A box entering at this point must not start the escalator: three frames later the player
        // is still stopped at the start.
        Build.Box("Crate", null, new Vector3(-3.5f, 0.5f, 6.5f), Vector3.one * 0.5f);
        Frames(3);
        Assert.Equal(STOPPED, mover.status);
        Assert.Equal(new Vector3(0, 0, -6), mover.transform.position);
    }

    [Fact]
    public void ThePortalWalksThePlayerToItThenLeadsToTheCountryRoom()
    {
        var location = Find<Transform>("Portal Interaction Location");
        Program.Run("tapon Portal");
        WalkUntilStopped();
        Assert.Equal(location.position, mover.transform.position);
        Assert.Equal(location.rotation.eulerAngles, mover.transform.rotation.eulerAngles);
        // The portal fills the lower screen; clicks on it wait for the input hold delay.
        Program.Run("tap 960 170");
        // The first tap comes before the hold delay has passed and is ignored; half a second later
        // the same tap starts the walk.
        Assert.Equal(STOPPED, mover.status);
        Seconds(0.5f);
        Program.Run("tap 960 170");
        Assert.Equal(MOVING, mover.status);
        Until(() => SceneManager.GetActiveScene().name == "Country Room");
        Seconds(1);
        // Looked up again rather than read from mover, because the scene has changed.
        Assert.Equal(new Vector3(0, 0, -1), Object.FindObjectOfType<PlayerMover>().transform.position);
    }

    [Fact]
    public void ConditionsThatHoldReactInsteadOfTheDefaultAndDelaysAreWaited()
    {
        var interactable = Find<Interactable>("Portal");
        // start stays null unless Load writes the starting-position key.
        string Saved()
        {
            string start = null;
            Game.PlayerSaveData.Load(PlayerMover.startingPositionKey, ref start);
            return start;
        }
        interactable.Interact();
        // With the condition unmet, the default reaction saves DEFAULT after a delay of between
        // 0.4 and 0.6 seconds.
        Seconds(0.4f);
        Assert.Null(Saved());
        Seconds(0.2f);
        Assert.Equal("DEFAULT", Saved());

        // Satisfying the one required condition runs that condition's reaction instead: reception
        // is saved within two frames and the default never overwrites it.
        interactable.conditionCollections.Single().requiredConditions.Single().satisfied = true;
        interactable.Interact();
        Frames(2);
        Assert.Equal("reception", Saved());
        Seconds(1);
        Assert.Equal("reception", Saved());
    }

    [Fact]
    public void DoorsSlideOpenWhenEnteredAndCloseWhenLeft()
    {
        var left = Find<Transform>("Door Left");
        var right = Find<Transform>("Door Right");
        Program.Run("tapon Door");
        Seconds(3.5f);
        // Open means each door has slid 2 units outward from its closed local x of plus or minus
        // 0.5.
        Assert.Equal(2.5f, left.localPosition.x, 3);
        Assert.Equal(-2.5f, right.localPosition.x, 3);
        // The tap walks the player out of the doorway, and within two seconds both doors are
        // closed again.
        Program.Run("tap 960 200");
        Seconds(2);
        Assert.Equal(0.5f, left.localPosition.x, 3);
        Assert.Equal(-0.5f, right.localPosition.x, 3);
    }

    [Fact]
    public void TopAndBottomDoorsSlideApartForAnyColliderAndBack()
    {
        // The door trigger is assembled by hand: a trigger box at (-10, 0, -10) that spans y 0.1
        // to 1.9, on layer 2, Unity's built-in Ignore Raycast layer.
        var hatch = Build.Obj("Hatch", null, new Vector3(-10, 0, -10));
        hatch.layer = 2;
        var zone = hatch.AddComponent<BoxCollider>();
        zone.isTrigger = true;
        zone.center = new Vector3(0, 1, 0);
        zone.size = new Vector3(2, 1.8f, 2);
        var top = Build.Obj("Top", hatch.transform, new Vector3(0, 3, 0));
        var bottom = Build.Obj("Bottom", hatch.transform, new Vector3(0, -1, 0));
        Build.Add<DoorTrigger>(hatch, "topDoor", top, "bottomDoor", bottom);
        var crate = Build.Box("Crate", null, new Vector3(-14, 0.5f, -10), Vector3.one * 0.5f);
        Frames(1);
        // The crate starts 4 units outside the zone and moves in after a frame, so the trigger
        // sees it enter.
        crate.transform.position = new Vector3(-10, 0.5f, -10);
        Seconds(1.2f);
        // The top rises and the bottom sinks by 2 units, and both go back once the crate leaves.
        Assert.Equal(5, top.transform.localPosition.y, 3);
        Assert.Equal(-3, bottom.transform.localPosition.y, 3);
        crate.transform.position = new Vector3(-14, 0.5f, -10);
        Seconds(1.2f);
        Assert.Equal(3, top.transform.localPosition.y, 3);
        Assert.Equal(-1, bottom.transform.localPosition.y, 3);
    }
}
