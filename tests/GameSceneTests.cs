/*
 * Drives the game scene end to end: each test starts the program, creates a theater through the
 * lobby form and runs the engine until the player is seated, then presses keys, turns the view or
 * plugs devices and checks positions, seating, cameras and UI. The static helpers at the top look
 * up the spawned player object on every use, so after a host restart they reach the new player.
 * Enter takes optional hooks that run at two fixed points of start-up. Several checks read the log
 * that the shared base class collects.
 */
using System;
using System.Linq;
using UMA.CharacterSystem;
using Unity.Services.Authentication;
using Unity.Services.Vivox;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class GameSceneTests : Game
{
    static GameObject P => GameObject.Find("Player(Clone)");
    static Vector3 Pos => P.transform.position;
    static PlayerMovement Moves => P.GetComponent<PlayerMovement>();
    static Transform T(string name) => Host.Find(name).transform;
    /// <summary>
    /// Passes when the two points are less than by apart; on failure the message shows both
    /// vectors.
    /// </summary>
    static void Near(Vector3 want, Vector3 got, float by = .1f) => Assert.True(Vector3.Distance(want, got) < by, $"{want} != {got}");
    /// <summary>
    /// A seated player stands at the seat's position moved down by .6 and forward by .75, so a seat
    /// at (0, 150, 0) gives (0, 149.4, .75).
    /// </summary>
    static void InSeat(string seat) => Near(T(seat).position + new Vector3(0, -.6f, .75f), Pos);

    /// <summary>Creates a theater as the user does and waits until the player is seated.</summary>
    static void Enter(string args = "", Action inLobby = null, Action early = null, bool guest = false)
    {
        // RemoveEmptyEntries turns the empty default into no arguments and "--regiment
        // --close-to-screen" into two.
        Start(args.Split(' ', StringSplitOptions.RemoveEmptyEntries));
        OpenLobby();
        // Runs while the lobby is open and before the form is filled, so settings or profile
        // changes made here are in place when the theater is created.
        inLobby?.Invoke();
        Host.Type("TheaterNameInput", "Movie night");
        Host.Type("StreamerInput", "streamer");
        Host.Click("CreateTheaterButton");
        // Set after the create click and before the scene switch is awaited, so the flag holds the
        // test's value while the game scene loads.
        SettingsManager.IsGuest = guest; // as a guest sign-in would have set it
        Until(() => SceneManager.GetActiveScene().name == "GameScene");
        // Runs as soon as the game scene is active and before the 1.5 second wait, so objects
        // placed here exist before seating completes.
        early?.Invoke();
        Seconds(1.5f);
    }

    [Fact]
    public void ARandomSpawnTakesTheOpenSeatAndAFullTheaterGivesTheEmptySpot()
    {
        // Other audience members sit in every seat but one before the player is seated.
        Enter(early: () =>
        {
            foreach (theaterSeatSpot seat in UnityEngine.Object.FindObjectsOfType<theaterSeatSpot>().Where(s => s.name != "Row2Seat3"))
            {
                // Each occupant carries the Player tag, a kinematic body and a collider, so it
                // fills its seat and stays in place.
                var other = new GameObject("Other") { tag = "Player" };
                other.AddComponent<Rigidbody>().isKinematic = true;
                other.AddComponent<BoxCollider>();
                other.transform.position = seat.transform.position;
            }
        });
        InSeat("Row2Seat3");
        // With every seat taken, the spawner offers the zero point instead of a seat.
        Assert.Equal(Vector3.zero, lobbySpawner.Instance.getUserSpawnpoint().position);
    }

    [Fact]
    public void CloseToScreenSpawningTakesTheFirstFreeSeat()
    {
        Enter("--close-to-screen");
        InSeat("Row1Seat1");
        // While the player holds Row1Seat1, the next spawn point is the following seat.
        Assert.Equal("Row1Seat2", lobbySpawner.Instance.getUserSpawnpoint().name);
        Host.Hold("w", .2f);
        // Walking off for .2 seconds frees Row1Seat1, so it is offered again.
        Assert.Equal("Row1Seat1", lobbySpawner.Instance.getUserSpawnpoint().name);
    }

    [Fact]
    public void TheRegimentTheaterSeatsInItsOwnRows()
    {
        Enter("--regiment --close-to-screen");
        InSeat("RegimentRow1Seat1");
        Host.Find("RegimentScreen");
        // ?? yields the first object found, so this passes only when neither normal theater object
        // is active.
        Assert.Null(GameObject.Find("NormalScreen") ?? GameObject.Find("OriginalTheater"));
    }

    [Fact]
    public void ThePlayerSpawnsSeatedStandsAndSitsOnlyInASeat()
    {
        Enter("--close-to-screen");
        var body = P.GetComponent<Rigidbody>();
        Assert.True(Moves.IsSeated && body.isKinematic);
        Host.Press("space");
        Seconds(.5f);
        Assert.False(Moves.IsSeated || body.isKinematic);
        // Half a second after standing up, the player rests at height 149, checked to two
        // decimals.
        Assert.Equal(149, Pos.y, 2);
        Host.Press("e");
        Assert.True(Moves.IsSeated && body.isKinematic);
        InSeat("Row1Seat1");
        // After .6 seconds of walking, no seat is within reach, so the sit key that follows leaves
        // the player standing.
        Host.Hold("w", .6f);
        Host.Press("e");
        Assert.False(Moves.IsSeated);
    }

    [Fact]
    public void TheSitKeyWorksOnAFrameWithoutAPhysicsStep()
    {
        Enter();
        Host.Press("space");
        Seconds(.5f);
        Time.captureDeltaTime = .005f; // the next three frames run no physics step
        // Three frames of .005 seconds add up to only .015 seconds, so the seat has to be taken
        // outside a physics step.
        Host.Press("e");
        Frames(3);
        Assert.True(Moves.IsSeated);
    }

    [Fact]
    public void TheSitKeyKeepsTheMenusFreeze()
    {
        Enter();
        Host.Press("escape");
        // The pause menu is open, so neither the sit key nor the jump key may change the seated
        // state.
        Host.Press("e");
        Host.Press("space");
        Assert.True(Moves.IsSeated);
    }

    [Fact]
    public void JumpingNeedsTheGround()
    {
        Enter();
        Host.Press("space");
        Seconds(.5f);
        float top = 0;
        for (int i = 0; i < 100; i++)
        {
            if (i % 10 == 0) Host.Press("space"); // again and again, in the air too
            else Frames(1);
            top = Math.Max(top, Pos.y);
        }
        // Presses made in the air add no height: the highest point stays between 151.5 and 152.2.
        Assert.InRange(top, 151.5f, 152.2f);
        Assert.True(Pos.y > 150, "jumps again once landed");
    }

    [Fact]
    public void AFallenPlayerIsPutBack()
    {
        Enter();
        // Sixteen seconds of walking forward takes the player off the floor, and the following
        // seven seconds give the fall time to be caught.
        Host.Hold("w", 16);
        Seconds(7);
        Near(new Vector3(4.685f, 149, -16.98f), Pos);
    }

    [Fact]
    public void FirstPersonWalksWhereTheViewTurns()
    {
        Enter();
        Host.Press("v");
        // A horizontal look of 90 turns the view to +x, so one second of walking moves 5 units
        // along x and .1 up.
        Host.Look(90, 0);
        Frames(1);
        Vector3 from = Pos;
        Host.Hold("w", 1);
        Near(from + new Vector3(5, .1f, 0), Pos);
        Host.Look(0, 200);
        Frames(1);
        // A vertical look of 200 leaves the camera pitched at 290, which is how Unity reports -70
        // as a local Euler angle.
        Assert.Equal(290, T("FirstPersonCam").localEulerAngles.x, 1);
    }

    [Fact]
    public void ThirdPersonWalksAlongTheOrbitingCamera()
    {
        Enter();
        Host.Look(90, 0);
        Seconds(1);
        Vector3 from = Pos, view = T("ThirdPersonCam").forward;
        // Only the camera's horizontal direction is compared, since an orbiting camera may also be
        // pitched.
        Near(Vector3.right, new Vector3(view.x, 0, view.z).normalized);
        // The camera follows outside the player's turning root: walking goes straight at the set speed.
        Host.Hold("w", 1);
        Near(Vector3.right, P.transform.forward);
        // Distance is measured on the ground plane: one second at walking speed covers 5 units.
        Assert.Equal(5, Vector3.Distance(new Vector3(from.x, 0, from.z), new Vector3(Pos.x, 0, Pos.z)), 1);
    }

    [Fact]
    public void FirstPersonHidesTheAvatar()
    {
        Enter();
        var avatar = Get<DynamicCharacterAvatar>("PlayerAvatar");
        Host.Press("v");
        // First person hides the avatar and deactivates the third person camera; pressing v again
        // restores both.
        Assert.True(avatar.hide && GameObject.Find("ThirdPersonCam") == null);
        Host.Find("FirstPersonCam");
        Host.Press("v");
        Assert.False(avatar.hide || GameObject.Find("FirstPersonCam") != null);
        Host.Find("ThirdPersonCam");
    }

    [Fact]
    public void TheSpeakerIconFacesAlongTheActiveCamera()
    {
        Enter();
        Host.Look(45, 0);
        Seconds(1);
        // After a horizontal look of 45 the icon faces halfway between +x and +z; in first person
        // it faces +z.
        Near(new Vector3(.707f, 0, .707f), T("SpeakerIcon").forward);
        Host.Press("v");
        Near(Vector3.forward, T("SpeakerIcon").forward);
    }

    [Fact]
    public void PauseMenuChatAndPlayerListOpenOneAtATimeAndFreezeInput()
    {
        Enter();
        Host.Press("escape");
        // The pause menu frees the cursor, and T, Tab and Space pressed while it is open change
        // nothing.
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Host.Press("t");
        Host.Press("tab");
        Host.Press("space");
        Assert.True(Moves.IsSeated);
        Assert.Null(GameObject.Find("ChatPanel") ?? GameObject.Find("PlayerList(Clone)"));
        Host.Find("PauseMenu(Clone)");
        Host.Press("escape");
        Assert.Null(GameObject.Find("PauseMenu(Clone)"));
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Host.Press("t");
        Host.Find("ChatPanel");
        // While chat is open, movement input is ignored, so the player stays seated.
        Host.Hold("w", .5f);
        Assert.True(Moves.IsSeated);
        Host.Press("escape");
        Assert.Null(GameObject.Find("ChatPanel"));
        Host.Press("escape");
        Host.Press("tab");
        Host.Find("PlayerList(Clone)");
        // Closing the player list with tab gives input back, so space now lifts the player out of
        // the seat.
        Host.Press("tab");
        Host.Press("space");
        Assert.False(Moves.IsSeated);
    }

    [Theory]
    [InlineData(true, "Neo", "Guest")]
    [InlineData(false, "Neo", "Neo")]
    [InlineData(false, "", "player")]
    public void TheUsernameLabelShowsGuestProfileNameOrAccountName(bool guest, string name, string shown)
    {
        Enter(inLobby: () =>
        {
            // The profile name is set from the lobby and awaited by running frames until the task
            // completes, before the theater is created.
            var named = AuthenticationService.Instance.UpdatePlayerNameAsync(name);
            Until(() => named.IsCompleted);
        }, guest: guest);
        // The three cases: a guest sees "Guest", an account sees its profile name, and an empty
        // profile name shows "player".
        Assert.Equal(shown, Show("UsernameLabel"));
    }

    [Fact]
    public void TheGuideShowsTheBoundKeysThenFades()
    {
        Enter();
        string guide = Show("GuideText");
        // Each line pairs a key and its device with an action, wrapped in the color markup the
        // guide uses.
        foreach (string line in new[] { "B [Keyboard]</color>: Speak", "Space [Keyboard]</color>: Jump", "V [Keyboard]</color>: Switch Perspective", "Escape [Keyboard]</color>: Pause", "T [Keyboard]</color>: Toggle Chat" })
            Assert.Contains(line, guide);
        Assert.Equal("alpha 1", Show("Guide"));
        Seconds(10);
        // Ten seconds later the guide has faded to alpha 0.
        Assert.Equal("alpha 0", Show("Guide"));
    }

    [Fact]
    public void TheInputModeFollowsTheLastAddedDevice()
    {
        Enter();
        foreach (string device in new[] { "gamepad", "xr", "mouse" }) Host.Plug(device);
        // Each plug logs "Switched to <mode>", and the third word of each line gives the modes in
        // plug order.
        Assert.Equal(new[] { "Controller", "Xr", "KeyboardMouse" }, Log.Where(l => l.StartsWith("Switched to")).Select(l => l.Split(' ')[2]));
    }

    [Fact]
    public void TheSpectatorMovesFromTheMoveInput()
    {
        Enter();
        Host.Click("SpectatorToggle");
        Host.Hold("d", 1);
        // The spectator starts at the origin, and holding d for one second moves it 5 units along
        // +x.
        Near(new Vector3(5, 0, 0), T("Spectator").position);
        Host.Click("SpectatorToggle");
        Frames(1);
        // Turning the spectator off and running one frame must log no exception.
        Assert.DoesNotContain(Log, l => l.StartsWith("Exception"));
    }

    [Fact]
    public void SettingsWidgetsApplyOnSaveOnApplyOrAtOnce()
    {
        Start();
        OpenLobby("SettingsTab");
        Host.Click("UsernameEditButton");
        Assert.Equal("Save", Show("UsernameEditLabel"));
        Host.Type("UsernameInput", "Neo");
        Host.Click("UsernameEditButton");
        Assert.Equal("Neo", Show("UsernameValue"));
        Assert.Equal("Edit", Show("UsernameEditLabel"));
        Assert.Null(GameObject.Find("UsernameInput"));
        Host.SetSlider("VolumeSlider", 42.6f);
        Assert.Equal("43", Show("VolumeValue"));
        Host.SetDropdown("QualityDropdown", 2);
        Host.Click("SubtitlesToggle");
        Host.Click("StreamerModeToggle");
        Host.Click("QualityApplyButton");
        Host.Click("SubtitlesApplyButton");
        Assert.Equal(new[] { "UsernameSetting applied: Neo", "StreamerModeSetting applied: True", "QualitySetting applied: 2", "SubtitlesSetting applied: True" },
            Log.Where(l => l.StartsWith("[Settings]")).Select(l => l.Substring(11)));
    }

    [Fact]
    public void TheVoiceMeterFollowsTheLocalVoiceLevel()
    {
        Start();
        OpenLobby("SettingsTab");
        Until(() => VivoxService.Instance.ActiveChannels.Count > 0);
        Host.Mic(.5f);
        Seconds(1);
        Assert.Equal(100, Get<Image>("VoiceMeterLevel").rectTransform.sizeDelta.x, 0);
    }

    [Fact]
    public void TheSensitivitySavedInTheControlPanelTurnsTheCamera()
    {
        Enter(inLobby: () =>
        {
            Host.Click("SettingsTab");
            Host.Click("ControlTab");
            Host.SetSlider("MouseSensitivitySlider", 100);
            Host.Click("SaveSettingsButton");
            Host.Click("TheatersTab");
        });
        Host.Press("v");
        Host.Look(10, 0);
        Frames(1);
        // With sensitivity saved at 100, a horizontal look of 10 turns the player to a yaw of 20
        // degrees.
        Assert.Equal(20, P.transform.eulerAngles.y, 1);
    }

    [Fact]
    public void AHostRestartPutsThePlayerBackWhereItStood()
    {
        Enter();
        Host.Hold("w", .6f);
        Vector3 at = Pos;
        // After the host restart the player must reappear where it stood, standing, with no
        // warning in the log.
        Host.Migrate();
        Seconds(1.5f);
        Near(at, Pos);
        Assert.False(Moves.IsSeated);
        Assert.DoesNotContain(Log, l => l.StartsWith("Warning"));
    }
}
