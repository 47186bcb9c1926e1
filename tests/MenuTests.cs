using System.Reflection;
using Rewired;
using UnityEngine;
using Xunit;

public class MenuTests
{
    private static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
    }

    [Fact]
    public void ControlsDisplayLightsTheChildNamedAfterEachPressedAction()
    {
        Host.Reset();
        GameObject start = null;
        GameObject left = null;
        Host.Build(() =>
        {
            var controls = new GameObject("Controls");
            controls.AddComponent<Squishy3D>();
            var buttons = new GameObject("Buttons").transform;
            buttons.SetParent(controls.transform);
            start = new GameObject("Start");
            start.transform.SetParent(buttons);
            start.SetActive(false);
            left = new GameObject("-Move Horizontal");
            left.transform.SetParent(buttons);
            left.SetActive(false);
            var script = controls.AddComponent<ControlsScript>();
            Set(script, "_buttonParent", buttons);
            Set(script, "animation", AnimationCurve.Linear(0, 0, 1, 1));
        });
        Player player = ReInput.players.GetPlayer(0);
        Host.Step();

        player.Press("Start");
        Host.Step();
        Assert.True(start.activeSelf);
        Host.Step();
        Assert.False(start.activeSelf);

        player.SetAxis("Move Horizontal", -1);
        Host.Step();
        Assert.True(left.activeSelf);
        Assert.False(start.activeSelf);
        player.SetAxis("Move Horizontal", 0);
        Host.Step();
        Assert.False(left.activeSelf);
        Assert.Empty(Host.Errors);
    }
}
