/*
 * Drives the example Scene through its text commands and, after each job of the game, checks the
 * scripts' fields: joining and leaving, readying, laps, running, both minigames, the finish, the
 * podium and a new match. The helpers build on each other: Lobby and Race make a seeded Scene, Lap
 * plays one checkpoint pass, and Minigame and Podium stack laps and host messages on top of a
 * Race. Each Scene resets the shared static Engine that GameObject.Find searches, so these facts
 * depend on running one at a time, as xUnit runs the tests of a single class.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Mode = LobbyMasterScript.Mode;

// One test a job of the game, played on the example's scene with the stand-in's frames, keys, contacts and events.
public class JobTests {
    /// <summary>
    /// Each command must be accepted, and the failing line itself becomes the assertion message.
    /// </summary>
    internal static Scene Play(Scene scene, params string[] lines) {
        foreach (var line in lines) Assert.True(scene.Run(line), line);
        return scene;
    }

    /// <summary>
    /// Seed 1, one press per key to join, then 60 frames to settle.
    /// </summary>
    internal static Scene Lobby(params string[] keys) => Play(new Scene(1), keys.Select(k => "press " + k).Append("wait 1").ToArray());

    /// <summary>
    /// The first press of each key joins its player; the two later presses per key make the player
    /// ready, as in ReadyAndCountdown, and 5.1 seconds (306 frames) outlast the five-second
    /// countdown.
    /// </summary>
    internal static Scene Race(int seed, params string[] keys) {
        var scene = new Scene(seed);
        foreach (var key in keys) Play(scene, "press " + key);
        Play(scene, "wait 1");
        foreach (var key in keys) Play(scene, "press " + key, "press " + key);
        Play(scene, "wait 5.1");
        Assert.Equal(Mode.Race, scene.lobby.currentMode);
        return scene;
    }

    /// <summary>
    /// A touch and a leave of the checkpoint count one lap, and the 6 frames that follow let the
    /// scripts react.
    /// </summary>
    internal static void Lap(Scene scene, string key) => Play(scene, $"touch {key} CheckPoint", $"leave {key} CheckPoint", "wait 0.1");

    internal static Scene Minigame(Mode mode) {
        // With this stub's Random, seed 3 picks Minigame1 at the first lap and seed 1 picks
        // Minigame2; the assertion guards that choice.
        var scene = Race(mode == Mode.Minigame1 ? 3 : 1, "A", "B");
        Lap(scene, "A");
        Assert.Equal(mode, scene.lobby.currentMode);
        return Play(scene, "send MinigameHost StartGame");
    }

    // Every player runs the laps to the end, through the minigame, in the order given.
    internal static Scene Podium(params string[] keys) {
        // Each player's first lap starts the minigame, the two messages return to the race, and
        // the second lap takes each player from lap 2 to 3 of 3, which the final assertion expects
        // to be the finish.
        var scene = Race(1, keys);
        foreach (var key in keys) Lap(scene, key);
        Play(scene, "send MinigameHost endMiniGame", "send Countdown resume");
        foreach (var key in keys) Lap(scene, key);
        Assert.Equal(Mode.Finished, scene.lobby.currentMode);
        return scene;
    }

    /// <summary>
    /// Looked up each time, since each test builds a new scene.
    /// </summary>
    static Vector3 Spawn => GameObject.Find("Spawn").transform.position;

    [Fact]
    public void JoinTheLobby() {
        var scene = Lobby("A", "B");
        PlayerScript a = scene.Player("A"), b = scene.Player("B");
        Assert.Equal("a", a.bubbleText.text);
        Assert.Equal(a.myColor, a.bubble.color);
        Assert.NotEqual(a.myColor, b.myColor);
        Assert.Equal(3, a.maxLaps);
        Assert.Equal(Spawn, a.transform.position);
        // A second joiner stands 100 to the right of the first.
        Assert.Equal(Spawn + Vector3.right * 100, b.transform.position);
        Assert.Equal(scene.lobby.minigame2Panel, a.minigame2Block.transform.parent);
    }

    [Fact]
    public void LeaveTheLobby() {
        var scene = Play(Lobby("A", "B"), "hold A 50");
        var a = scene.Player("A");
        // hold A 50 plays 51 frames; the bar is checked to three places.
        Assert.Equal(0.49f, a.sl.value, 3);
        Play(scene, "wait 1", "hold A 110");
        Assert.Null(scene.Player("A"));
        Assert.False(a.gameObject.activeInHierarchy || a.minigame2Block.activeInHierarchy);
        Assert.Equal(Spawn, scene.Player("B").transform.position);
        // A key pressed at once after leaving does not rejoin; half a second later it does.
        Play(scene, "press A");
        Assert.Null(scene.Player("A"));
        Play(scene, "wait 0.5", "press A");
        Assert.NotNull(scene.Player("A"));
        // Rejoins go on taking colours past the 31st join.
        for (int i = 0; i < 29; i++) Play(scene, "hold A 110", "wait 0.5", "press A");
        Assert.NotNull(scene.Player("A"));
    }

    [Fact]
    public void ReadyAndCountdown() {
        var scene = Play(Lobby("A", "B"), "press A", "press A");
        Assert.Equal(Color.green, scene.Player("A").readyText.color);
        Assert.Equal(Color.red, scene.Player("B").readyText.color);
        Assert.False(scene.lobby.countdown.gameObject.activeSelf);
        Play(scene, "press B", "press B");
        Assert.Equal("starting in ... 5", scene.lobby.countdown.text);
        Play(scene, "wait 4.1");
        // After 4.1 more seconds the countdown has dropped from 5 to 1.
        Assert.Equal("starting in ... 1", scene.lobby.countdown.text);
        Play(scene, "wait 1");
        Assert.Equal(Mode.Race, scene.lobby.currentMode);
        Assert.All(scene.Players, p => Assert.Equal(1, p.currentLap));
        Assert.All(scene.Players, p => Assert.Equal(Spawn.x, p.transform.position.x, 1));
    }

    [Fact]
    public void NumberOfLaps() {
        var scene = Play(Lobby("A", "B"), "send LobbyMaster incrementMaxLaps 1");
        Assert.Equal("3", scene.lobby.maxLapsText.text);
        Assert.All(scene.Players, p => Assert.Equal(4, p.maxLaps));
    }

    [Fact]
    public void RunningAndJumping() {
        // Touching Map grounds A, who then runs left at 400.
        var scene = Play(Race(1, "A", "B"), "touch A Map", "wait 0.1");
        var a = scene.Player("A");
        Assert.Equal(new Vector2(-400, 0), a.rig.velocity);
        Play(scene, "press A");
        Assert.Equal(new Vector2(-400, 450), a.rig.velocity);
        Play(scene, "touch A RightZone", "wait 0.1");
        Assert.Equal(400, a.rig.velocity.x);
        Assert.True(a.isGrounded);
        Assert.Equal(true, a.anim.parameters["Grounded"]);
        // At a ledge's edge, one foot over the drop, the feet tilt that way and settle there.
        a.transform.position = new Vector3(-1095, 1035);
        Play(scene, "wait 1");
        var tilt = a.fScript.transform.rotation.eulerAngles.z;
        // eulerAngles wraps to 0..360, so 300..355 is a tilt of 5 to 60 degrees the negative way.
        Assert.InRange(tilt, 300, 355);
        Play(scene, "wait 1");
        Assert.Equal(tilt, a.fScript.transform.rotation.eulerAngles.z);
    }

    [Fact]
    public void LapsAndMinigameStart() {
        var scene = Race(3, "A", "B");
        Lap(scene, "A");
        Assert.Equal(2, scene.Player("A").currentLap);
        Assert.Equal(Mode.Minigame1, scene.lobby.currentMode);
        Assert.Equal("jump!", scene.host.minigameText.text);
        Assert.All(scene.Players, p => Assert.True(p.isFrozen));
        Assert.All(scene.Players, p => Assert.Equal(scene.lobby.minigame01, p.transform.parent));
    }

    [Fact]
    public void Minigame1JumpTheLaser() {
        // During the minigame a jump has no sideways speed, and B's touch of the laser marks B as
        // failed.
        var scene = Play(Minigame(Mode.Minigame1), "press A", "touch B Laser Test", "wait 0.1");
        Assert.Equal(new Vector2(0, 450), scene.Player("A").rig.velocity);
        Assert.False(scene.Player("A").hasFailed);
        Assert.True(scene.Player("B").hasFailed);
        var rope = GameObject.Find("Rope").GetComponent<RopeScript>();
        Play(scene, "send Rope changeTrig 1", "send Rope changeChild 0");
        Assert.True(rope.trig.activeSelf);
        Assert.Equal(0, rope.laser.transform.GetSiblingIndex());
        Play(scene, "send Rope changeTrig 0");
        Assert.False(rope.trig.activeSelf);
    }

    [Fact]
    public void Minigame2FillTheBar() {
        var scene = Play(Minigame(Mode.Minigame2), Enumerable.Repeat("press A", 4).Append("wait 1").ToArray());
        var block = scene.Player("A").minigame2Block.GetComponent<Minigame2BlockScript>();
        Assert.Equal("a", block.letter.text);
        Assert.Equal(scene.Player("A").myColor, block.topBack.color);
        // The expected bar is 4 × 7.5 − 64 × 0.05 = 26.8, and the mask shows it out of 100, that
        // is 0.268.
        Assert.Equal(4 * 7.5f - 64 * 0.05f, block.val, 3);
        Assert.Equal(block.val / 100f, block.mask.value, 2);
        Assert.Equal(310, Camera.main.orthographicSize, 0);
    }

    [Fact]
    public void MinigameEndAndRestart() {
        var scene = Play(Minigame(Mode.Minigame1), "touch B Laser Test", "wait 0.1", "leave B Laser Test", "send MinigameHost endMiniGame");
        PlayerScript a = scene.Player("A"), b = scene.Player("B");
        Assert.Equal(Mode.Race, scene.lobby.currentMode);
        Assert.Equal(scene.lobby.race, a.transform.parent);
        Assert.Equal(a.lastPos, a.transform.position);
        // The winner's speed is 1.5 and the failed player's is 0.8.
        Assert.Equal((a.winImage, 1.5f), (a.resultImage.sprite, a.speedMultiplier));
        Assert.Equal((b.failImage, 0.8f), (b.resultImage.sprite, b.speedMultiplier));
        Play(scene, "send Countdown resume");
        Assert.Equal(a.lastVelocity, a.rig.velocity);
        Assert.False(a.isFrozen);
        // The boost is still on at 3.9 seconds and gone by 4.1.
        Play(scene, "wait 3.9");
        Assert.Equal(1.5f, a.speedMultiplier);
        Play(scene, "wait 0.2");
        Assert.Equal(1f, a.speedMultiplier);
        Assert.False(a.resultImage.gameObject.activeSelf);
    }

    [Fact]
    public void FinishAndPodium() {
        // Console output is captured to find the finish message and restored in finally, so a
        // failed assertion leaves stdout as it was.
        var output = new StringWriter();
        var console = System.Console.Out;
        System.Console.SetOut(output);
        try {
            var scene = Podium("B", "A");
            Assert.Contains("B finished the race!", output.ToString());
            Assert.Equal(Vector2.zero, scene.Player("B").rig.velocity);
            // B finished first, so B takes place 0 and A place 1.
            Assert.Equal(scene.lobby.placement[0].position, scene.Player("B").transform.position);
            Assert.Equal(scene.lobby.placement[1].position, scene.Player("A").transform.position);
            Play(scene, "wait 0.1");
            Assert.Equal(scene.lobby.camPosition.position, Camera.main.transform.position);
            Assert.Equal(120, Camera.main.orthographicSize);
        } finally {
            System.Console.SetOut(console);
        }
    }

    [Fact]
    public void NewMatch() {
        var scene = Play(Podium("A", "B"), "press A", "wait 3");
        Assert.Equal(Mode.Lobby, scene.lobby.currentMode);
        Assert.All(scene.Players, p => Assert.False(p.ready));
        Assert.All(scene.Players, p => Assert.Equal(0, p.currentLap));
        Assert.Equal(Spawn + Vector3.right * 100, scene.Player("B").transform.position);
    }

    [Fact]
    public void CameraFollowsThePlayers() {
        var scene = Lobby("A", "B");
        // The camera sits midway between A at x -500 and B at -400, so at -450.
        Assert.Equal(-450, Camera.main.transform.position.x, 0);
        Assert.Equal(500, Camera.main.orthographicSize);
        Play(scene, "press A", "press A", "press B", "press B", "wait 5.1");
        scene.Player("B").transform.position = Spawn + Vector3.right * 1500;
        Play(scene, "wait 1");
        // With B 1500 past A, the camera moves to the midpoint, Spawn.x + 750, and widens to 850.
        Assert.Equal(Spawn.x + 750, Camera.main.transform.position.x, 0);
        Assert.Equal(850, Camera.main.orthographicSize, 0);
    }

    [Fact]
    public void MapPolygons() {
        new Scene(1);
        var map = GameObject.Find("Map").GetComponent<PolygonScript>();
        var mesh = map.GetComponent<MeshFilter>().mesh;
        Assert.Equal(new[] { 2, 1, 0, 3, 2, 0 }, mesh.triangles.Take(6));
        // Eight corners give six triangles, so 18 indices.
        Assert.Equal(18, mesh.triangles.Length);
        map.points[0].position = new Vector3(-1200, -100);
        // One frame carries the moved point into both the collider and the mesh.
        Engine.Frame();
        Assert.Equal(new Vector2(-1200, -100), map.col.points[0]);
        Assert.Equal(map.points[0].position, mesh.vertices[0]);
    }

    [Fact]
    public void UIHelpers() {
        var scene = Lobby("A");
        Assert.Equal(scene.Player("A").transform.position, GameObject.Find("Handle").transform.position);
        Assert.Equal(1, GameObject.Find("CheckPoint").GetComponent<CheckPointScript>().checkPointNumber);
        scene = Minigame(Mode.Minigame1);
        // After 6 frames the Timer's Slider has taken on the script's value of 0.25.
        GameObject.Find("Timer").GetComponent<SliderAnimationScript>().myValue = 0.25f;
        Play(scene, "wait 0.1");
        Assert.Equal(0.25f, GameObject.Find("Timer").GetComponent<Slider>().value);
    }
}
