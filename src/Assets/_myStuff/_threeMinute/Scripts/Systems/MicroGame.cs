/*
 * A ScriptableObject asset that describes one microgame: its prefab, result texts, timer, input
 * and camera settings. It also reads and writes that game's progress through FileBasedPrefs. Every
 * stored key is built from the asset's name, for example "KilledGame_" + name or name +
 * "_PlayCount", so renaming the asset means values saved under the old name are no longer read.
 * SetStateCount has a side effect: the first time the Won count goes from zero to positive, it
 * sets the shared "UnlockedNewTapes" flag.
 */
using MyBox;
using UnityEngine;
using UnityEngine.Serialization;

namespace Melnero.MicroGames
{
    [CreateAssetMenu(fileName = "microgame", menuName = "MicroGame", order = 1)]
    public class MicroGame : ScriptableObject
    {
        [MustBeAssigned]
        public string Action;
        [MustBeAssigned]
        public GameObject Prefab;
        public string WinText;
        public string LoseText;
        public bool CanExit;
        [ConditionalField(nameof(CanExit))] public string ExitText;
        /// <summary>
        /// FormerlySerializedAs keeps values that were serialized under the field name "chapter".
        /// The index picks the header in GetChapterText, and a value of 2 also selects the drums
        /// text in GetInputText.
        /// </summary>
        [FormerlySerializedAs("chapter")]
        public int gameScreenIndex = 1;
        /// <summary>
        /// Used only as the fallback in IsIncluded when nothing has been saved for this game.
        /// </summary>
        public bool DefaultIncluded = true;
        /// <summary>
        /// Empty means the header comes from gameScreenIndex.
        /// </summary>
        public string ChapterDisplayNameOverride = "";

        [Header("Timer Settings")]
        public bool NoTimer;
        /// <summary>
        /// The true argument inverts the MyBox condition, so these timer fields appear in the
        /// inspector only while NoTimer is unchecked.
        /// </summary>
        [ConditionalField(nameof(NoTimer), true)] public bool IsTimeTrial;
        [ConditionalField(nameof(NoTimer), true)] public float Time = 5f;
        [ConditionalField(nameof(NoTimer), true)] public string TimeOutText = "TOO SLOW";
        
        [Header("Game Settings")]
        public bool UsesHealth;
        /// <summary>
        /// Inverted condition: IsBoss is shown only when CanExit is off.
        /// </summary>
        [ConditionalField(nameof(CanExit), true)] public bool IsBoss;
        public bool DisableGameCamera;

        public bool UsesCursor;
        [ConditionalField(nameof(UsesCursor))] public bool CursorIs3D;
        [ConditionalField(nameof(UsesCursor))] public float ControllerSensitivityScale = 1f;

        [Header("Microgame Thumbnail")]
        public Sprite Thumbnail;

        public void SetKilled(bool killed)
        {
            FileBasedPrefs.SetInt("KilledGame_" + name, killed ? 1 : 0);
        }

        public bool IsKilled()
        {
            return FileBasedPrefs.GetInt("KilledGame_" + name, 0) == 1;
        }

        public void SetIncluded(bool included)
        {
            FileBasedPrefs.SetInt("IncludedGame_" + name, included ? 1 : 0);
        }

        internal bool IsIncluded()
        {
            // A saved value always wins over DefaultIncluded. For example, with DefaultIncluded
            // false and no key stored, the fallback is 0 and the game counts as excluded.
            return FileBasedPrefs.GetInt("IncludedGame_" + name, DefaultIncluded ? 1 : 0) == 1;
        }

        internal void ResetKilled()
        {
            SetKilled(false);
        }

        internal int GetStateCount(MicrogameController.GameState state)
        {
            // The key is the asset name, the enum member name and "Count", so an asset "jump" with
            // state Won reads "jump_WonCount".
            return FileBasedPrefs.GetInt(name + "_" + state.ToString() + "Count", 0);
        }

        internal void SetStateCount(MicrogameController.GameState state)
        {
            // Records that the state happened at least once without lowering an existing count: 0
            // becomes 1 and 3 stays 3. The overload below can still raise the unlock flag.
            SetStateCount(state, Mathf.Max(GetStateCount(state), 1));
        }

        internal void SetStateCount(MicrogameController.GameState state, int value)
        {
            string str = name + "_" + state.ToString() + "Count";
            // The old count is read before the write so the first-win check below can compare
            // against it.
            int pastValue = GetStateCount(state);

            FileBasedPrefs.SetInt(str, value);

            // Only a change from no wins to some wins sets the flag: 0 to 1 sets it, 1 to 2 does
            // not. Nothing here clears it.
            if(pastValue <= 0 && state == MicrogameController.GameState.Won && value > 0)
            {
                FileBasedPrefs.SetBool("UnlockedNewTapes", true);
            }
        }

        internal int GetPlayCount()
        {
            return FileBasedPrefs.GetInt(name + "_PlayCount", 0);
        }

        internal void SetPlayCount(int value)
        {
            FileBasedPrefs.SetInt(name + "_PlayCount", value);
        }

        internal void SetLifeRecord(int v)
        {
            string str = name + "_LifeRecord";
            // Keeps only the highest value. With a record of 3, passing 2 changes nothing and
            // passing 5 stores 5. With no saved record the baseline is 0, so values of 0 or below
            // are never stored.
            if (GetLifeRecord() < v)
            {
                FileBasedPrefs.SetInt(str, v);
            }
        }
        public int GetLifeRecord()
        {
            return FileBasedPrefs.GetInt(name + "_LifeRecord", 0);
        }

        internal string GetChapterText()
        {
            // Any non-empty override replaces the index-based header.
            if(ChapterDisplayNameOverride != "")
            {
                return ChapterDisplayNameOverride; // so you can make your own headers
            }

            switch (gameScreenIndex)
            {
                case 1:
                    return "BASEMENT";

                case 2:
                    return "SCHOOL";
                    
                case 3:
                    return "CRUISE";

                case 4:
                    return "CITY";
                // Indices outside 1 to 4 give an empty header.
                default:
                    return "";
            }
        }

        internal string GetInputText()
        {
            // Cursor input is checked first, so a cursor game with index 2 reports CURSOR, not
            // DRUMS.
            if (UsesCursor)
            {
                return "CURSOR";
            }
            if (gameScreenIndex == 2)
            {
                return "DRUMS";
            }
            return "DIRECTIONAL";
        }
    }
}
