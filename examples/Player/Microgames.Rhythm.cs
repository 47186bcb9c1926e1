using System.Globalization;
using System.Linq;
using Melnero.MicroGames;
using UnityEngine;

namespace GamePlayer
{
    // The rhythm microgames: a RhythmSection plays the track and reads its beat markers; notes are judged on Drum Left / Drum Right.
    public static partial class Microgames
    {
        // A RhythmSection on root with one track of that length and its beat-marker file. Each beat is
        // "TYPE SECONDS" (Left, Right, Both or the name of an empty beat), or "TYPE SECONDS LENGTH" for a held bar.
        private static RhythmSection Rhythm(GameObject root, float length, params string[] beats)
        {
            if (!Resources.Load<GameObject>("emptynote"))
            {
                Resources.Add("emptynote", Host.Prefab("emptynote", note => Build.Add<RhythmNote>(note)));
            }
            AudioSource track = Build.Object("Track", root.transform).AddComponent<AudioSource>();
            track.playOnAwake = false;
            return Build.Add<RhythmSection>(root, ("_track", track),
                ("_trackVariations", new[] { new RhythmSection.TrackInfo(Build.Clip("track", length), Markers(beats)) }));
        }

        // The beat-marker file as the game's marker exports are: a header, then "#,Name,Start,End,Length" rows (R for a region).
        private static TextAsset Markers(params string[] beats)
        {
            return new TextAsset("#,Name,Start,End,Length\n" + string.Join("\n", beats.Select((beat, i) =>
            {
                string[] parts = beat.Split(' ');
                string Time(string seconds) => "0:" + float.Parse(seconds, CultureInfo.InvariantCulture).ToString("00.000", CultureInfo.InvariantCulture);
                return (parts.Length > 2 ? "R" : "M") + (i + 1) + "," + parts[0] + "," + Time(parts[1]) + ",," + (parts.Length > 2 ? Time(parts[2]) : "");
            })) + "\n");
        }

        private static MicroGame RhythmGame(string name, GameObject prefab, string action, float time)
        {
            return Build.MicroGame(name, prefab, game =>
            {
                game.Action = action;
                game.WinText = "NICE RHYTHM";
                game.LoseText = "OFF BEAT";
                game.Time = time;
                game.UsesHealth = true;
                game.IsTimeTrial = true;
            });
        }

        // Boats sail in on the beats: grab each with the drum of its side.
        public static MicroGame Boat()
        {
            GameObject boatNote = Host.Prefab("Boat Note", boat =>
            {
                SpriteRenderer[] sprites = Enumerable.Range(0, 4).Select(i => Build.Renderer(Build.Object("Sprite " + i, boat.transform))).ToArray();
                sprites.ToList().ForEach(x => x.enabled = false);
                BoatNote note = Build.Add<BoatNote>(boat, ("_sprites", sprites), ("_squish", boat.AddComponent<Squishy3D>()));
                RhythmNote rhythmNote = Build.Add<RhythmNote>(boat);
                Build.Get<RhythmNote.BeatEvent>(rhythmNote, "_onHitCorrect").AddPersistentListener(note.BoatGrabbed);
                Build.Get<UnityEngine.Events.UnityEvent>(rhythmNote, "_onMistake").AddPersistentListener(note.Mistake);
            });
            GameObject prefab = Host.Prefab("Boat", root =>
            {
                Rhythm(root, 2.5f, "Left 0.5", "Right 1", "Left 1.5");
                GameObject hand = Build.Object("Hand", root.transform, 0, -2);
                Build.Renderer(hand);
                Build.Add<BoatGrab>(hand, ("_squish", hand.AddComponent<Squishy3D>()));
                Build.Add<MG_Boat>(root,
                    ("_spawnDistance", 5f),
                    ("_boatSpeed", 10f),
                    ("_boatPrefab", boatNote),
                    ("_boatSpawnpoint", Build.Object("Boat Spawn", root.transform, -5).transform),
                    ("_boatTarget", Build.Object("Boat Target", root.transform).transform),
                    ("_mistakeDestination", Build.Object("Mistake Destination", root.transform, 5).transform),
                    ("_hand", hand));
                Build.Sounds(root.transform, "grab");
            });
            return RhythmGame("Boat", prefab, "GRAB!", 4);
        }
    }
}
