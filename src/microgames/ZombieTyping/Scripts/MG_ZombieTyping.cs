/*
 * Sets up a shooting gallery: one spawnable per spawn point, with zombies first up to _maxZombies
 * and vases after that. Each spawnable is placed at a random free point. Spawned objects report
 * back through Hit, HitVase and KillZombie. Hitting a vase loses the game, and the win comes when
 * the zombie count falls to zero.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MG_ZombieTyping : MonoBehaviour
{
    [SerializeField] List<Transform> _spawnPoints = new List<Transform>();

    [SerializeField] List<GameObject> _zombiePrefabs = new List<GameObject>();
    [SerializeField] List<GameObject> _vasePrefabs = new List<GameObject>();

    [Space] [SerializeField] int _maxZombies;

    [Space][SerializeField] Squishy3D _gunSquish;
    [SerializeField] GameObject _flash;

    List<Spawnables> _spawnables = new List<Spawnables>();

    /// <summary>
    /// Counts the zombies placed by AddSpawnablesToList and is then counted down by KillZombie.
    /// </summary>
    int _totalZombies;

    void Start()
    {
        AddSpawnablesToList();
        ShowSpawnables();
    }

    /// <summary>
    /// For example, with 5 points and a maximum of 3, the list is [Zombie, Zombie, Zombie, Vase,
    /// Vase].
    /// </summary>
    void AddSpawnablesToList()
    {
        for (int i = 0; i < _spawnPoints.Count; i++)
        {
            if (_totalZombies < _maxZombies)
            { _spawnables.Add(Spawnables.Zombie); _totalZombies++; Debug.Log(_totalZombies); }
            else
            { _spawnables.Add(Spawnables.Vase); }
        }
    }

    /// <summary>
    /// Zombie i uses _zombiePrefabs[i], and vases use _vasePrefabs from index 0 upward, so each
    /// list needs enough entries. Each used point is removed, so no two spawnables share a point.
    /// </summary>
    void ShowSpawnables()
    {
        var availablePoints = _spawnPoints.Shuffle().ToList();

        for (int i = 0; i < _spawnables.Count; i++)
        {
            MG_ZombieTyping_Zombie z = null;
            switch (_spawnables[i])
            {
                case Spawnables.Zombie: z = Instantiate(_zombiePrefabs[i], availablePoints[0]).GetComponent<MG_ZombieTyping_Zombie>(); z.Init(this); break;
                case Spawnables.Vase: z = Instantiate(_vasePrefabs[i - _totalZombies], availablePoints[0]).GetComponent<MG_ZombieTyping_Zombie>(); break;
            }

            z.Init(this);

            availablePoints.RemoveAt(0);
            availablePoints = availablePoints.Shuffle().ToList();            
        }
    }

    public void Hit() { StartCoroutine(ShootCor()); }
    IEnumerator ShootCor()
    {
        _flash.SetActive(true);
        _gunSquish.Squish();
        yield return new WaitForMicroGameSeconds(0.1f);
        _flash.SetActive(false);
    }
    public void HitVase()
    {
        StartCoroutine(ShootCor());
        MicrogameController.Instance.SetGameState(MicrogameController.GameState.Lost);
    }

    public void KillZombie()
    {
        _totalZombies--;
        // The check uses <= so that an extra kill report still leaves the game won.
        if (_totalZombies <= 0)
            MicrogameController.Instance.SetGameState(MicrogameController.GameState.Won);
    }

    enum Spawnables { Zombie, Vase }
}
