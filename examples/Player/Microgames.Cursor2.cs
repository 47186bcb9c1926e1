using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Melnero.MicroGames;
using TMPro;
using UnityEngine;

namespace GamePlayer
{
    // Cursor microgames, part 2.
    public static partial class Microgames
    {
        // Click the purse and keep the click held while the woman looks away, until the pack is out.
        public static MicroGame Steal()
        {
            GameObject prefab = Host.Prefab("Steal", root =>
            {
                GameObject woman = Build.Object("Woman", root.transform, -3, 1);
                Build.Renderer(woman);
                GameObject alert = Build.Object("Alert", woman.transform, 0, 2);
                GameObject looking = Build.Object("Looking", woman.transform);
                alert.SetActive(false);
                looking.SetActive(false);
                GameObject purse = Build.Object("Purse", root.transform, 2, -1);
                purse.AddComponent<BoxCollider2D>().size = new Vector2(2, 1.5f);
                Build.Renderer(purse);
                MG_Steal game = Build.Add<MG_Steal>(root,
                    ("_snd", Build.Sounds(root.transform, "Search")),
                    ("_searchTime", 1f),
                    ("_cigPack", Build.Renderer(Build.Object("Cigarettes", purse.transform, 0, 1))),
                    ("_hand", Build.Renderer(Build.Object("Hand", root.transform, 4, -3))),
                    ("_redColor", Color.red));
                Build.Get<UnityEngine.Events.UnityEvent>(game, "_onWomanAnticipate").AddPersistentListener(() => alert.SetActive(true));
                Build.Get<UnityEngine.Events.UnityEvent>(game, "_onWomanLookAt").AddPersistentListener(() => { alert.SetActive(false); looking.SetActive(true); });
                Build.Get<UnityEngine.Events.UnityEvent>(game, "_onWomanLookAway").AddPersistentListener(() => looking.SetActive(false));
                Build.Add<CursorObject>(purse)._onClickDown.AddPersistentListener(game.OnClickPurse);
            });
            return Build.MicroGame("Steal", prefab, game =>
            {
                game.Action = "STEAL!";
                game.WinText = "GOT THEM";
                game.LoseText = "CAUGHT";
                game.Time = 6;
                game.UsesCursor = true;
            });
        }
    }
}
