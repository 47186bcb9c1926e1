/*
 * Spawns _maxMushrooms mushrooms at distinct spawn points and wins the game once every one has
 * been reported hit. The static Instance, set in Start, is how each mushroom reports its hit.
 */
using System.Collections.Generic;
using UnityEngine;

public class MG_TempleUmami : MonoBehaviour
{
    public static MG_TempleUmami Instance;
    [SerializeField] SoundManagerScript _snd;
    [Space]
    [SerializeField] List<Transform> _spawnLocations = new List<Transform>();
    [SerializeField] GameObject _mushroomPrefab;
    [SerializeField] int _maxMushrooms;
    Transform _randomSpawnLoc;
    List<GameObject> _SpawnedMushrooms = new List<GameObject>();

    private void Start()
    {
        Instance = this;
        for (int i = 0; i < _maxMushrooms; i++)
        {
        SpawnMushroom();
        }
    }

    void Update()
    {
    }

    void SpawnMushroom()
    {
        _randomSpawnLoc = _spawnLocations[Random.Range(0, _spawnLocations.Count)];
        GameObject _spawn = Instantiate(_mushroomPrefab, _randomSpawnLoc);
        _SpawnedMushrooms.Add(_spawn);
        // Removing the used point keeps spawn points unique. _maxMushrooms must not exceed the
        // starting number of points.
        _spawnLocations.Remove(_randomSpawnLoc);
    }

    public void HitMushroom(GameObject hitShroom)
    {
        // Only the same object instance added at spawn is removed, so the win needs each mushroom
        // to report that object.
        _SpawnedMushrooms.Remove(hitShroom);
        _snd.PlaySoundSimple("cut");
        if (_SpawnedMushrooms.Count == 0)
        {
            MicrogameController.Instance.SetGameState(MicrogameController.GameState.Won, false, 0.5f);
        }
    }
}
