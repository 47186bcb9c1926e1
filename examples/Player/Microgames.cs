using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Melnero.MicroGames;
using UnityEngine;

namespace GamePlayer
{
    // Each microgame's prefab and MicroGame asset, as the game's asset files would hold them.
    public static partial class Microgames
    {
        // Every microgame (each public builder here and in the other parts of this class), one asset each, added
        // under Resources "Microgames", where the microgame tester finds them; an asset already added is kept.
        public static List<MicroGame> AddAll()
        {
            return typeof(Microgames).GetMethods(BindingFlags.Public | BindingFlags.Static)
                .Where(x => x.ReturnType == typeof(MicroGame) && x.GetParameters().Length == 0)
                .Select(x => Resources.Load<MicroGame>("Microgames/" + x.Name) ?? (MicroGame)x.Invoke(null, null)).ToList();
        }

        // The intro's tape: move the hand onto the ringing alarm clock.
        public static MicroGame IntroAlarm()
        {
            GameObject prefab = Host.Prefab("IntroAlarm", root =>
            {
                GameObject alarm = Build.Object("Alarm", root.transform, 3, 3);
                alarm.AddComponent<BoxCollider2D>().isTrigger = true;
                Build.Renderer(alarm);
                GameObject handPivot = Build.Object("Hand Pivot", root.transform, -3, -3);
                handPivot.AddComponent<Rigidbody2D>().isKinematic = true;
                GameObject hand = Build.Object("Hand", handPivot.transform);
                hand.AddComponent<CircleCollider2D>().radius = 0.5f;
                Build.Renderer(hand);
                MG_IntroAlarm game = Build.Add<MG_IntroAlarm>(root,
                    ("_alarm", alarm.AddComponent<ShakeScript>()),
                    ("_hand", hand.AddComponent<SwayScript>()),
                    ("_speed", 40f),
                    ("_dampen", 5f),
                    ("_squishes", new[] { alarm.AddComponent<Squishy3D>() }),
                    ("_snd", Build.Sounds(root.transform, "ring", "halt")));
                Build.Get<OnTrigger2DEvent>(Build.Add<RemoteBodyScript>(alarm), "_onTriggerEnter").AddPersistentListener(game.OnTouchAlarm);
            });
            return Build.MicroGame("IntroAlarm", prefab, game =>
            {
                game.Action = "WAKE UP!";
                game.WinText = "GOOD MORNING";
                game.LoseText = "OVERSLEPT";
                game.Time = 5;
            });
        }
    }
}
