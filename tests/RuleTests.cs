using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class RuleTests {
    [Fact]
    public void KeyLabels() {
        Engine.Reset();
        var player = new GameObject("Player").AddComponent<PlayerScript>();
        Assert.Equal("a", player.keyString(KeyCode.A));
        Assert.Equal("1", player.keyString(KeyCode.Alpha1));
        Assert.Equal("num7", player.keyString(KeyCode.Keypad7));
        Assert.Equal("+", player.keyString(KeyCode.KeypadPlus));
        Assert.Equal(",", player.keyString(KeyCode.Comma));
        Assert.Equal("lctrl", player.keyString(KeyCode.LeftControl));
        Assert.Equal("", player.keyString(KeyCode.UpArrow));
    }

    [Fact]
    public void ColorsAreDistinctAndSaturated() {
        var colors = ColorCreatorScript.getColors(32);
        Assert.Equal(32, colors.Distinct().Count());
        foreach (var c in colors) {
            Assert.Equal(0.95f, new[] { c.r, c.g, c.b }.Max(), 3);
            Assert.Equal(0.95f * 0.25f, new[] { c.r, c.g, c.b }.Min(), 3);
        }
    }
}
