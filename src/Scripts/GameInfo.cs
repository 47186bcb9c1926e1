/*
 * A ScriptableObject asset that holds the clue definitions and the named microgame collections.
 * Clue ownership is stored per clue through FileBasedPrefs under "hasclue_<name>" as the strings
 * "true" or "false". Names not listed in CruiseClues are never read or written; they only log a
 * warning. Collections are looked up by name with LINQ First, which throws
 * InvalidOperationException when no collection has that name.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenu(fileName ="gameinfo", menuName ="GameInfo", order = 1)]
public class GameInfo : ScriptableObject
{
    public Clue[] CruiseClues;
    public MicroGameCollection[] _microGameCollections;
    internal bool HasClue(string clueName)
    {
        if (CruiseClues.Any(x => x.clueName == clueName))
        {
            // A clue that was never saved reads as not collected.
            return FileBasedPrefs.GetString($"hasclue_{clueName}", "false") == "true";
        }
        Debug.LogWarning("No such clue: "+clueName);
        return false;
    }

    public void SetClue(string clueName, bool collected)
    {
        if (CruiseClues.Any(x => x.clueName == clueName))
        {
            FileBasedPrefs.SetString($"hasclue_{clueName}", collected ? "true" : "false");
            return;
        }
        Debug.LogWarning("No such clue: " + clueName);
    }

    internal Clue[] GetAllCollectedClues(bool includeNonSuitcase)
    {
        // A clue passes when it is collected and either non-suitcase clues are wanted or the clue
        // is flagged InSuitcase.
        return CruiseClues.Where(x => HasClue(x.clueName) && (includeNonSuitcase || x.InSuitcase)).ToArray();
    }

    internal MicroGameCollection GetMicrogameCollection(string collectionName)
    {
        return _microGameCollections.First(x => x.collectionName == collectionName);
    }

    internal void AddMicrogameToCollection(string collectionName, MicroGame _microgame)
    {
        var collection = _microGameCollections.First(x => x.collectionName == collectionName);
        // The Contains check keeps the same microgame from being added twice.
        if(!collection.microGames.Contains(_microgame))
            collection.microGames.Add(_microgame);
    }

    internal void ResetCollectionInclusion(string collectionName, int size)
    {
        var collection = _microGameCollections.First(x => x.collectionName == collectionName);
        // The first size games become default-included and the rest are excluded. For example,
        // size 3 over 5 games marks indices 0–2 true and 3–4 false. A size of 0 or less excludes
        // all of them, and a size at or above the count includes all.
        for(int i = 0; i < collection.microGames.Count; i++ )
        {
            if(i < size)
            {
                collection.microGames[i].DefaultIncluded = true;
            }
            else
            {
                collection.microGames[i].DefaultIncluded = false;
            }
        }
    }

    [System.Serializable]
    public class Clue
    {
        public string clueName;
        public string displayName;
        public Sprite sprite;
        public bool InSuitcase = true;
    }

    [System.Serializable]
    public class MicroGameCollection
    {
        public string collectionName;
        public System.Collections.Generic.List<MicroGame> microGames = new System.Collections.Generic.List<MicroGame>();
        public System.Collections.Generic.List<MicroGame> bossMicroGames = new System.Collections.Generic.List<MicroGame>();

        public void ResetKilledMicrogames()
        {
            microGames.ForEach(game => { 
                game.ResetKilled();  
            });
        }

        internal MicroGame[] GetMicrogames()
        {
            // The two fallbacks cannot loop. Each fallback to the other method only happens when
            // the other method's own list is non-empty, or it returns directly. With both lists
            // empty, this method returns an empty array.
            if (microGames.Count == 0 && bossMicroGames.Count > 0) { return GetBossMicrogames(); }
            // Regular games are returned only when they are neither killed nor included-excluded.
            // Boss games bypass this filter.
            return microGames.Where(x => !x.IsKilled() && x.IsIncluded()).ToArray();
        }

        internal MicroGame[] GetBossMicrogames()
        {
            if (bossMicroGames.Count == 0) { return GetMicrogames(); }
            return bossMicroGames.ToArray();
        }

        internal int GetKilledGamesCount()
        {
            // Only regular microgames are counted; boss games are ignored.
            return microGames.Where(x => x.IsKilled()).Count();
        }
    }
}
