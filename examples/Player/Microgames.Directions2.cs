using System.Collections.Generic;
using Melnero.MicroGames;
using TMPro;
using UnityEngine;

namespace GamePlayer
{
    // Microgames played with the Move axes (part 2).
    public static partial class Microgames
    {
        // Chop down (Move Vertical -1) and raise the axe (+1) until the log splits.
        public static MicroGame Logsplit()
        {
            GameObject prefab = Host.Prefab("Logsplit", root =>
            {
                GameObject pivot = Build.Object("Axe Pivot", root.transform, 2, -1);
                GameObject axe = Build.Object("Axe", pivot.transform, -1.5f, 0.5f);
                Build.Renderer(axe);
                GameObject logs = Build.Object("Logs", root.transform, 0, -2);
                GameObject left = Build.Object("Left Log", logs.transform, -0.5f);
                GameObject right = Build.Object("Right Log", logs.transform, 0.5f);
                Build.Renderer(left);
                Build.Renderer(right);
                Build.Add<MG_Logsplit>(root,
                    ("_snd", Build.Sounds(root.transform, "fall", "chop")),
                    ("_sway", axe.AddComponent<SwayScript>()),
                    ("_shakes", new[] { left.AddComponent<ShakeScript>(), right.AddComponent<ShakeScript>() }),
                    ("_squish", axe.AddComponent<Squishy3D>()),
                    ("_minHits", 2),
                    ("_maxHits", 4),
                    ("_lerpThreshold", 0.3f),
                    ("_startAngle", -30f),
                    ("_firstHitAngle", 60f),
                    ("_endAngle", 90f),
                    ("_rotationPivot", pivot.transform),
                    ("_swingSpeed", 10f),
                    ("_leftLog", left.transform),
                    ("_rightLog", right.transform),
                    ("_logs", logs.transform));
            });
            return Build.MicroGame("Logsplit", prefab, game =>
            {
                game.Action = "CHOP!";
                game.WinText = "SPLIT";
                game.LoseText = "STILL WHOLE";
                game.Time = 5;
            });
        }
    }
}
