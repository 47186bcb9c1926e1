/*
 * Spawns fruit for a catching game. After two seconds, it launches _fruitCount fruit one at a time
 * from random spawn points with random velocity and spin, waiting a random delay between throws.
 * Each fruit is handed the bowl's squish reference, which it needs for its gravity and catch
 * effects.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class MG_TempleSweet : MonoBehaviour
{
    [SerializeField] Vector2 _xForceRange;
    [SerializeField] Vector2 _yForceRange;
    [SerializeField] Vector2 _delayRange;
    [SerializeField] int _fruitCount;
    [Space]
    [SerializeField] Transform[] _spawnPoints;
    [SerializeField] GameObject[] _fruitPrefabs;
    [SerializeField] Squishy3D _bowlSquish;

    private void Start()
    {
        StartCoroutine(GameCor());
    }

    IEnumerator GameCor()
    {
        yield return new WaitForMicroGameSeconds(2f);
        for (int i = 0; i < _fruitCount; i++)
        {
            // The integer overload of Random.Range excludes its upper bound, so the spin is a
            // whole number of degrees from 0 to 359.
            var _newFruit = Instantiate(_fruitPrefabs.Shuffle().First(), _spawnPoints.Shuffle().First().position, Quaternion.Euler(0f, 0f, Random.Range(0, 360)), transform).GetComponent<Rigidbody2D>();
            _newFruit.velocity = new Vector2(Random.Range(_xForceRange.x, _xForceRange.y), Random.Range(_yForceRange.x, _yForceRange.y));
            _newFruit.GetComponent<MG_TempleSweet_Fruit>().BowlSquish = _bowlSquish;
            SoundManagerScript.Instance.PlaySound("shoot", false, 1f, 0f, Random.Range(-0.04f, 0.04f), 0f);
            yield return new WaitForMicroGameSeconds(Random.Range(_delayRange.x, _delayRange.y));
        }
    }
}
