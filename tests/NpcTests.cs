/*
 * Builds NPCs with Scenes.Npc and checks how their sprites, colours and facing are set. Part reads
 * one of NPCScript's SpriteRenderer fields by name. WalkUpTo builds a small scene, walks the
 * player left until the interaction prompt has a target and then confirms, so the test that uses
 * it starts mid-dialogue.
 */
using System;
using GamePlayer;
using UnityEngine;
using Xunit;
using Category = NPCScript.Category;

public class NpcTests
{
    private static SpriteRenderer Part(NPCScript npc, string part) => Build.Get<SpriteRenderer>(npc, part);

    // A floor, the party at the origin and what the test adds three steps to its left; the player walks up to it.
    private static Transform WalkUpTo(Action build)
    {
        Game.Start();
        Host.Build(() =>
        {
            // The box is 20 wide and 1 tall, centred half a unit down, so its top is at y 0 where
            // the party stands.
            Build.Object("Floor", null, 0, -0.5f).AddComponent<BoxCollider>().size = new Vector3(20, 1, 20);
            Scenes.WorldUI(null);
            Scenes.PlayerGroup(null, Vector3.zero);
            build();
        });
        Host.Run(0.5f);
        Game.Player.SetAxis("Move Horizontal", -1);
        // Walking stops as soon as the prompt has a target, with at most two seconds allowed.
        Assert.True(Host.RunUntil(() => InteractBoxUIScript.Instance.Target, 2));
        Game.Player.SetAxis("Move Horizontal", 0);
        Press("Confirm");
        return PlayerScript.Instance.transform;
    }

    private static void Press(string action)
    {
        Game.Player.Press(action);
        Host.Run(1.5f);
    }

    [Fact]
    public void AnNpcsLookIsPickedFromItsCategoryAndColouredByItsColourMode()
    {
        Game.Start();
        // Seed 3 fixes the random picks, so the colours asserted below do not change between runs.
        UnityEngine.Random.InitState(3);
        NPCScript student = Scenes.Npc("Student", null, Vector3.zero, Category.SchoolStudent, "SchoolStudent");
        NPCScript sailor = Scenes.Npc("Sailor", null, Vector3.right, Category.CruiseTraveller, "CruiseTraveller");

        foreach (string part in new[] { "_body", "_head", "_eyes", "_hat" })
        {
            // Each part's sprite name starts with its category name followed by a space.
            Assert.StartsWith("SchoolStudent ", Part(student, part).sprite.name);
            Assert.StartsWith("CruiseTraveller ", Part(sailor, part).sprite.name);
        }
        // The student's body is tinted red and its hat uses the NPC Hue shader. The sailor keeps a
        // white tint, shares one material between body and hat, and has a black or blue _LineCol.
        Assert.Equal(Color.red, Part(student, "_body").color);
        Assert.Equal("NPC Hue", Part(student, "_hat").material.shader.name);
        Assert.Equal(Color.white, Part(sailor, "_body").color);
        Assert.Same(Part(sailor, "_body").material, Part(sailor, "_hat").material);
        Assert.Contains(Part(sailor, "_hat").material.GetColor("_LineCol"), new[] { Color.black, Color.blue });
    }

    [Fact]
    public void AnNpcTurnsToThePlayerWhileTalkingAndBackAfter()
    {
        NPCScript npc = null;
        WalkUpTo(() => npc = Scenes.Npc("Sailor", null, new Vector3(-3, 0, 0), Category.CruiseTraveller, "CruiseTraveller",
            ("_dialogue", Scenes.Chunks(Scenes.Chunk("Ahoy", "Sailor")))));
        Transform pivot = Build.Get<Transform>(npc, "_flipPivot");
        // During the first line the flip pivot's x scale is -1, and once that line is confirmed
        // away it is back to 1.
        Assert.Equal(-1, pivot.localScale.x);
        Press("Confirm");
        Assert.Equal(1, pivot.localScale.x);
        Assert.Empty(Host.Errors);
    }
}
