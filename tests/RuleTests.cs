/*
 * Tests drive Unity components through text commands such as press, hold, wait and send, run by
 * helpers imported from JobTests, then check lobby, player, colour and minigame state.
 * Parallelization is turned off for the whole assembly, so the tests run one at a time.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static JobTests;
using Mode = LobbyMasterScript.Mode;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class RuleTests {
    [Fact]
    public void KeyLabels() {
        // Reset runs before the GameObject is created, because this test builds its player
        // directly instead of through a scene helper.
        Engine.Reset();
        var player = new GameObject("Player").AddComponent<PlayerScript>();
        Assert.Equal("a", player.keyString(KeyCode.A));
        Assert.Equal("1", player.keyString(KeyCode.Alpha1));
        Assert.Equal("num7", player.keyString(KeyCode.Keypad7));
        Assert.Equal("+", player.keyString(KeyCode.KeypadPlus));
        Assert.Equal(",", player.keyString(KeyCode.Comma));
        Assert.Equal("lctrl", player.keyString(KeyCode.LeftControl));
        // Arrow keys get an empty label.
        Assert.Equal("", player.keyString(KeyCode.UpArrow));
    }

    [Fact]
    public void ColorsAreDistinctAndSaturated() {
        // Each of the 32 colours must be distinct, with its largest channel at 0.95 and its
        // smallest at 0.95 × 0.25 = 0.2375, checked to three decimal places.
        var colors = ColorCreatorScript.getColors(32);
        Assert.Equal(32, colors.Distinct().Count());
        foreach (var c in colors) {
            Assert.Equal(0.95f, new[] { c.r, c.g, c.b }.Max(), 3);
            Assert.Equal(0.95f * 0.25f, new[] { c.r, c.g, c.b }.Min(), 3);
        }
    }

    [Fact]
    public void UsedKeyAddsNobodyAndANinthPlayerIsRefused() {
        // The second "A" reuses a taken key, so only one player joins.
        var scene = Lobby("A", "A");
        Assert.Single(scene.Players);
        // B through H bring the count to eight, and I, the ninth, is refused.
        Play(scene, "press B", "press C", "press D", "press E", "press F", "press G", "press H", "press I");
        Assert.Equal(8, scene.lobby.amountPlayers);
        Assert.Null(scene.Player("I"));
    }

    [Fact]
    public void LapsClampAt3And16() {
        // Going one below the starting value stays at 3, shown as "2"; adding 20 stops at 16,
        // shown as "15", and that limit reaches player A.
        var scene = Play(Lobby("A"), "send LobbyMaster incrementMaxLaps -1");
        Assert.Equal((3, "2"), (scene.lobby.currentMaxLaps, scene.lobby.maxLapsText.text));
        Play(scene, "send LobbyMaster incrementMaxLaps 20");
        Assert.Equal((16, "15"), (scene.Player("A").maxLaps, scene.lobby.maxLapsText.text));
    }

    [Fact]
    public void UnreadyDuringTheCountdownStopsIt() {
        // C leaves during the countdown, which starts it again; then A stops it.
        var scene = Play(Lobby("A", "B", "C"), "press A", "press A", "press B", "press B", "press C", "press C", "hold C 110", "press A", "press A");
        // Once A unreadies, the countdown object is inactive, and six seconds later no race has
        // begun.
        Assert.False(scene.lobby.countdown.gameObject.activeSelf);
        Play(scene, "wait 6");
        Assert.Equal(Mode.Lobby, scene.lobby.currentMode);
    }

    [Fact]
    public void WallJumpBranches() {
        var scene = Race(1, "A", "B");
        var a = scene.Player("A");
        // The two heights beside the same wall take different branches: the lower one sets Walled
        // and gives (400, 450), and the higher one leaves A airborne with (350, 500).
        a.transform.position = new Vector3(-975, 40);
        Play(scene, "wait 0.1", "press A");
        Assert.Equal(true, a.anim.parameters["Walled"]);
        Assert.Equal(new Vector2(400, 450), a.rig.velocity);
        a.transform.position = new Vector3(-975, 300);
        Play(scene, "wait 0.1", "press A");
        Assert.False(a.isGrounded);
        Assert.Equal(new Vector2(350, 500), a.rig.velocity);
    }

    [Fact]
    public void Minigame2FailsUnder85() {
        // A presses 12 times and B 11; after the game ends, only B has failed.
        var scene = Play(Minigame(Mode.Minigame2), Enumerable.Repeat("press A", 12).Concat(Enumerable.Repeat("press B", 11)).ToArray());
        Play(scene, "send MinigameHost endMiniGame");
        Assert.False(scene.Player("A").hasFailed);
        Assert.True(scene.Player("B").hasFailed);
    }

    [Fact]
    public void TheTopFinishersConfirmOnThePodium() {
        // With three players, A alone keeps the Finished mode, and B is also needed; with four, A,
        // B and D are not enough until C presses.
        var scene = Play(Podium("A", "B", "C"), "press A", "wait 3");
        Assert.Equal(Mode.Finished, scene.lobby.currentMode);
        Play(scene, "press B", "wait 3");
        Assert.Equal(Mode.Lobby, scene.lobby.currentMode);
        scene = Play(Podium("A", "B", "C", "D"), "press A", "press B", "press D", "wait 3");
        Assert.Equal(Mode.Finished, scene.lobby.currentMode);
        Play(scene, "press C", "wait 3");
        Assert.Equal(Mode.Lobby, scene.lobby.currentMode);
    }
}
