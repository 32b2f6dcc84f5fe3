// The engine's part: builds what the Unity scene and its prefabs hold, wired as the scripts expect (blank sprites
// for the art), and plays the example's commands on it with the stand-in's frames.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the whole example world in its constructor, then offers two calls: Run turns one text
/// command into frames, key presses, contacts or messages on the shared Engine, and Screen reads
/// back the fields that the example prints. The public lobby and host fields are the two scripts
/// through which the rest is reached; players are read from lobby.players.
/// </summary>
public class Scene {
    public readonly LobbyMasterScript lobby;
    public readonly MinigameHostScript host;

    /// <summary>
    /// Engine.Reset runs before any object is made, because every GameObject and every AddComponent
    /// registers itself with Engine. A null seed leaves Random unseeded, so play repeats only when
    /// a seed is given; the tests pass 1 or 3.
    /// </summary>
    public Scene(int? seed = null) {
        Engine.Reset();
        if (seed != null) Random.InitState(seed.Value);
        // Tagged MainCamera at depth -10 with size 500, which is the lobby size that
        // CameraFollowsThePlayers expects.
        var camera = Put<Camera>("Main Camera", null, 0, 0, -10);
        camera.gameObject.tag = "MainCamera";
        camera.orthographicSize = 500;

        // The map: a floor under the spawn, rising a little to the right, and a wall at each end.
        var map = Put<PolygonScript>("Map", null);
        map.gameObject.tag = "Map";
        map.col = map.gameObject.AddComponent<PolygonCollider2D>();
        map.gameObject.AddComponent<MeshFilter>();
        // Map sits at the origin, so these local corners are also world points. The floor runs
        // from (-1000, 0) up to (1000, 20), and two walls 100 wide rise to y 1000, at x
        // -1100..-1000 and 1000..1100. MapPolygons expects 18 triangle indices from these eight
        // corners.
        var corners = new[] { (-1100, -100), (1100, -100), (1100, 1000), (1000, 1000), (1000, 20), (-1000, 0), (-1000, 1000), (-1100, 1000) };
        map.points = corners.Select(c => Make("Point", map.gameObject, c.Item1, c.Item2).transform).ToArray();
        // Bare colliders for the touch command; RunningAndJumping expects a touch of RightZone to
        // turn the run to x +400.
        Put<Collider2D>("LeftZone", null, -900);
        Put<Collider2D>("RightZone", null, 900);
        var checkPoint = Put<CheckPointScript>("CheckPoint", null);
        checkPoint.gameObject.tag = "CheckPoint";
        checkPoint.checkPointNumber = 1;
        checkPoint.gameObject.AddComponent<Collider2D>();

        // Both minigames sit 2000 above or below the race, and each has its own camera object at
        // local depth -10.
        var minigame1 = Make("Minigame1", null, 0, 2000);
        var trigger = Make("Trigger", minigame1);
        var rope = Put<RopeScript>("Rope", minigame1);
        rope.trig = trigger;
        rope.laser = Put<Collider2D>("Laser Test", minigame1).gameObject;
        var minigame2 = Make("Minigame2", null, 0, -2000);
        // The player and block templates are built under this inactive object, so GameObject.Find,
        // which skips objects not active in hierarchy, never returns them. Instantiate sets a
        // clone's parent to null, so clones come out active.
        var prefabs = Make("Prefabs", null);
        prefabs.SetActive(false);

        host = Put<MinigameHostScript>("MinigameHost", null);
        host.minigame1 = minigame1;
        host.minigame2 = minigame2;
        host.doubleCheckTrig = trigger;
        // host.slider is the Timer object itself, which carries both the SliderAnimationScript and
        // the Slider it drives.
        var timer = Put<SliderAnimationScript>("Timer", host.gameObject);
        timer.sl = timer.gameObject.AddComponent<Slider>();
        host.slider = timer.gameObject;
        host.minigameText = Put<Text>("MinigameText", timer.gameObject);
        var countdown = Put<CountdownScript>("Countdown", null);

        lobby = Put<LobbyMasterScript>("LobbyMaster", null);
        host.lmScript = countdown.lmScript = lobby;
        lobby.mghScript = host;
        lobby.anim = lobby.gameObject.AddComponent<Animator>();
        lobby.miniGame1Anim = minigame1.AddComponent<Animator>();
        lobby.countdownAnim = countdown.gameObject.AddComponent<Animator>();
        lobby.canvas = Make("Canvas", null).transform;
        // Joiners are placed from this point: the tests expect the first at (-500, 40) and the
        // second 100 to its right.
        lobby.lobbySpawn = Make("Spawn", null, -500, 40);
        lobby.lobbyPanel = Make("LobbyPanel", lobby.canvas.gameObject);
        lobby.countdown = Put<Text>("CountdownText", lobby.canvas.gameObject);
        lobby.lobbyButtonsPanel = Make("LobbyButtons", lobby.canvas.gameObject);
        // The laps text starts at 2 while currentMaxLaps is 3. After one incrementMaxLaps,
        // NumberOfLaps expects the text "3" and maxLaps 4, so the shown number stays one below the
        // count.
        lobby.maxLapsText = Put<Text>("MaxLaps", lobby.lobbyButtonsPanel);
        lobby.maxLapsText.text = "2";
        lobby.currentMaxLaps = 3;
        lobby.race = Make("Race", null).transform;
        lobby.minigame01 = Make("Minigames", null).transform;
        lobby.miniGame1Cam = Make("Minigame1Cam", minigame1, 0, 0, -10).transform;
        lobby.minigame2Panel = Make("Minigame2Panel", minigame2).transform;
        lobby.minigame2Cam = Make("Minigame2Cam", minigame2, 0, 0, -10).transform;
        // Podium places in finishing order, first at (1500, 100); PodiumCam shares that x and y at
        // camera depth.
        lobby.placement = new[] { (1500, 100), (1450, 80), (1550, 60) }.Select(p => Make("Place", null, p.Item1, p.Item2).transform).ToArray();
        lobby.camPosition = Make("PodiumCam", null, 1500, 100, -10).transform;

        var block = Put<Minigame2BlockScript>("Minigame2Block", prefabs);
        block.letter = Put<Text>("Letter", block.gameObject);
        block.topBack = Put<Image>("TopBack", block.gameObject);
        block.bottomBack = Put<Image>("BottomBack", block.gameObject);
        block.mask = Put<Slider>("Mask", block.gameObject);

        // The player template: Instantiate remaps each reference set below onto the clone's own
        // children.
        var player = Put<PlayerScript>("Player", prefabs);
        player.gameObject.tag = "Player";
        player.gameObject.AddComponent<Rigidbody2D>();
        player.gameObject.AddComponent<CircleCollider2D>();
        player.anim = player.gameObject.AddComponent<Animator>();
        player.head = Make("Head", player.gameObject).transform;
        player.rightPoint = Make("RightPoint", player.gameObject, 20).transform;
        player.leftPoint = Make("LeftPoint", player.gameObject, -20).transform;
        player.hatSprite = Put<Image>("Hat", player.gameObject, 0, 30);
        player.hats = new[] { new Sprite(), new Sprite() };
        player.bubble = Put<Image>("Bubble", player.gameObject);
        player.eyes = Put<Image>("Eyes", player.bubble.gameObject);
        player.bubbleText = Put<Text>("BubbleText", player.bubble.gameObject);
        player.lobbyPanel = Make("LobbyPanel", player.gameObject, 0, 60);
        player.sl = Put<Slider>("Slider", player.lobbyPanel);
        // Handle sits 20 above its slider, which is 60 above the player; UIHelpers expects
        // KeepPositionScript to hold it at the player's own position.
        Put<KeepPositionScript>("Handle", player.sl.gameObject, 0, 20);
        player.readyText = Put<Text>("ReadyText", player.lobbyPanel);
        player.readyText.text = "ready";
        player.spotlight = Put<Image>("Spotlight", player.gameObject).gameObject;
        player.resultImage = Put<Image>("Result", player.gameObject, 0, 80);
        player.resultImage.gameObject.SetActive(false);
        player.winImage = new Sprite();
        player.failImage = new Sprite();
        player.fScript = Put<FeetScript>("Feet", player.gameObject);
        // The cast holds because Make always asks for a RectTransform.
        player.fScript.p1 = (RectTransform)Make("P1", player.fScript.gameObject, -10, -25).transform;
        player.fScript.p2 = (RectTransform)Make("P2", player.fScript.gameObject, 10, -25).transform;
        player.fScript.pScript = player;
        player.fScript.anim = player.anim;
        Put<ColliderScript>("Collider", player.gameObject, 0, -25).pScript = player;
        player.minigame2BlockPrefab = block.gameObject;
        lobby.playerPrefab = player.gameObject;
        Engine.Frame();
    }

    /// <summary>
    /// Every object gets a RectTransform. The parent is set first and localPosition after it, so x,
    /// y and z are offsets from the parent; a null parent leaves the object at the root.
    /// </summary>
    static GameObject Make(string name, GameObject parent, float x = 0, float y = 0, float z = 0) {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent?.transform);
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    static T Put<T>(string name, GameObject parent, float x = 0, float y = 0, float z = 0) where T : Component, new() =>
        Make(name, parent, x, y, z).AddComponent<T>();

    /// <summary>
    /// Read from lobby.players on each use, so it follows joins and leaves.
    /// </summary>
    public IEnumerable<PlayerScript> Players => lobby.players.Cast<GameObject>().Select(p => p.GetComponent<PlayerScript>());

    /// <summary>
    /// Matches the KeyCode name, such as "A"; null when no player has that key.
    /// </summary>
    public PlayerScript Player(string key) => Players.FirstOrDefault(p => p.myKey.ToString() == key);

    // Plays one command of the example (see README); false when it can't be read or its object isn't there.
    public bool Run(string line) {
        // Splits into at most three words, and the third keeps any spaces, so "touch B Laser Test"
        // gives touch, B and Laser Test. A blank line would leave no w[0], so callers pass only
        // non-blank lines, as Program does.
        var w = line.Split(' ', 3, System.StringSplitOptions.RemoveEmptyEntries);
        var key = KeyCode.None;
        // Sets the captured key as a side effect, which the press and hold cases then use; None is
        // refused even though it parses.
        bool Key(string name) => System.Enum.TryParse(name, out key) && key != KeyCode.None;
        switch (w[0]) {
            // Down in one frame and up in the next, so a press takes two frames.
            case "press" when w.Length == 2 && Key(w[1]):
                Engine.Frame(new[] { key });
                Engine.Frame(null, new[] { key });
                return true;
            // For hold A 50, this plays the down frame, 49 plain frames and the up frame: 51
            // frames in all.
            case "hold" when w.Length == 3 && Key(w[1]) && int.TryParse(w[2], out var frames) && frames > 0:
                Engine.Frame(new[] { key });
                Wait(frames - 1);
                Engine.Frame(null, new[] { key });
                return true;
            // Counts 60 frames a second and rounds, so wait 0.1 plays 6 frames and wait 5.1 plays
            // 306. The invariant culture keeps the dot a decimal point whatever the machine's
            // locale.
            case "wait" when w.Length == 2 && float.TryParse(w[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds):
                Wait((int)System.Math.Round(seconds * 60));
                return true;
            // The object is found by name among active objects, and GetComponent<Collider2D> also
            // accepts subclasses, so Map's PolygonCollider2D counts.
            case "touch" or "leave" when w.Length == 3 && Player(w[1]) is PlayerScript p && GameObject.Find(w[2])?.GetComponent<Collider2D>() is Collider2D other:
                if (w[0] == "touch") Engine.Touch(p.gameObject, other);
                else Engine.Leave(p.gameObject, other);
                return true;
            // The object name is one word. The rest is a method name with at most one integer
            // argument, such as "send LobbyMaster incrementMaxLaps 1"; anything else returns false
            // before any message is sent.
            case "send" when w.Length == 3 && GameObject.Find(w[1]) is GameObject target:
                var call = w[2].Split(' ');
                if (call.Length > 2 || call.Length == 2 && !int.TryParse(call[1], out _)) return false;
                // With no argument, null is passed; SendMessage offers the call to every
                // MonoBehaviour on the object.
                target.SendMessage(call[0], call.Length == 2 ? int.Parse(call[1]) : null);
                return true;
        }
        // Unknown verbs and commands whose guard fails end here, and Program reports them as
        // "can't play".
        return false;
    }

    /// <summary>
    /// A count of zero or less plays no frame.
    /// </summary>
    static void Wait(int frames) {
        for (int i = 0; i < frames; i++) Engine.Frame();
    }

    // What the screen shows.
    public string Screen() {
        var camera = Camera.main;
        var s = $"mode {lobby.currentMode}  camera {camera.transform.position} size {camera.orthographicSize:0.#}";
        // Each text joins the line only while it is active in hierarchy.
        if (lobby.maxLapsText.gameObject.activeInHierarchy) s += $"  laps \"{lobby.maxLapsText.text}\"";
        if (lobby.countdown.gameObject.activeInHierarchy) s += $"  \"{lobby.countdown.text}\"";
        if (host.minigameText.gameObject.activeInHierarchy) s += $"  \"{host.minigameText.text}\"";
        // Rope appears only while Find can see it, that is, while it and its parents are active.
        if (GameObject.Find("Rope")?.GetComponent<RopeScript>() is RopeScript rope)
            s += $"  rope trigger {(rope.trig.activeSelf ? "on" : "off")}, laser {rope.laser.transform.GetSiblingIndex()}";
        foreach (var p in Players) {
            // Ready prints green only for exactly Color.green; any other colour prints red. The ?.
            // parts print nothing for a player without a body or block.
            s += $"\n  {p.bubbleText.text}: {p.myColor} ready {(p.readyText.color == Color.green ? "green" : "red")} lap {p.currentLap}/{p.maxLaps}" +
                 $" at {p.transform.position} velocity {p.rig?.velocity} speed {p.speedMultiplier} failed {p.hasFailed}" +
                 $" bar {p.minigame2Block?.GetComponent<Minigame2BlockScript>().mask.value:0.00} feet {p.fScript.transform.rotation.eulerAngles.z:0}" +
                 $" {string.Join(" ", p.anim.parameters.Select(a => a.Key + "=" + a.Value))}";
            if (p.lobbyPanel.activeInHierarchy) s += $" leaving {p.sl.value:0.00}";
            // The sprite is compared by reference with the player's own win sprite, and any other
            // sprite prints failed.
            if (p.resultImage.gameObject.activeInHierarchy) s += p.resultImage.sprite == p.winImage ? " won" : " failed";
        }
        return s;
    }
}
