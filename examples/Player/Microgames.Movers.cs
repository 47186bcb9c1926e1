using System;
using System.Linq;
using System.Reflection;
using Melnero.MicroGames;
using UnityEngine;

namespace GamePlayer
{
    // Microgames where the player moves an object with the Move axes (MoveableObjectScript) or whose touches decide the game.
    public static partial class Microgames
    {
        // Cut the wire the blinking light points at with the cutters.
        public static MicroGame Defuse()
        {
            GameObject prefab = Host.Prefab("Defuse", root =>
            {
                Type wireType = typeof(MG_Defuse).GetNestedType("Wire", BindingFlags.NonPublic);
                Array wires = Array.CreateInstance(wireType, 3);
                for (int i = 0; i < 3; i++)
                {
                    GameObject wire = Build.Object("Wire " + i, root.transform, -2 + 2 * i, 0.75f);
                    wire.AddComponent<BoxCollider2D>().size = new Vector2(0.2f, 4.5f);
                    Build.Renderer(wire);
                    Animated(wire, "cut");
                    wire.AddComponent<Squishy3D>();
                    GameObject indicator = Build.Object("Indicator " + i, root.transform, -2 + 2 * i, 3.5f);
                    Build.Renderer(indicator);
                    indicator.SetActive(false);
                    wires.SetValue(Build.New(wireType, ("wire", wire), ("indicator", indicator)), i);
                }
                GameObject explosion = Build.Object("Explosion", root.transform);
                explosion.SetActive(false);
                GameObject cutter = Mover("Cutter", root.transform, 0, -3, 0.3f, 5);
                cutter.AddComponent<Squishy3D>();
                MG_Defuse game = Build.Add<MG_Defuse>(root,
                    ("_wires", wires),
                    ("_explosion", explosion),
                    ("_cutter", Animated(cutter, "close")),
                    ("_indicatorBlack", Build.Object("Indicator Black", root.transform, 0, 4)));
                Build.Sounds(root.transform, "cut", "explode");
                OnTouch(cutter).AddPersistentListener(game.OnCutWire);
            });
            return Build.MicroGame("Defuse", prefab, game =>
            {
                game.Action = "DEFUSE!";
                game.WinText = "DEFUSED";
                game.LoseText = "KABOOM";
                game.Time = 5;
            });
        }

        // An object the player moves with the Move axes: a kinematic body with a round trigger.
        private static GameObject Mover(string name, Transform parent, float x, float y, float radius, float speed)
        {
            GameObject mover = Build.Object(name, parent, x, y);
            mover.AddComponent<Rigidbody2D>().isKinematic = true;
            CircleCollider2D collider = mover.AddComponent<CircleCollider2D>();
            collider.radius = radius;
            collider.isTrigger = true;
            Build.Renderer(mover);
            Build.Add<MoveableObjectScript>(mover, ("_speed", speed));
            return mover;
        }

        // The trigger-enter event of a RemoteBodyScript on the object, for the prefab's listener.
        private static OnTrigger2DEvent OnTouch(GameObject gameObject)
        {
            return Build.Get<OnTrigger2DEvent>(Build.Add<RemoteBodyScript>(gameObject), "_onTriggerEnter");
        }

        // Sprite animations by name, each one blank frame.
        private static AnimatedScript Animated(GameObject gameObject, params string[] names)
        {
            return Build.Add<AnimatedScript>(gameObject, ("_animations", names
                .Select(name => new AnimatedScript.SpriteAnimation { name = name, frames = new[] { Build.Sprite() } }).ToArray()));
        }
    }
}
