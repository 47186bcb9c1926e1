/*
 * Sets up a matching round. Three random coffin prefabs are spawned at the coffin positions, and
 * one of them is picked at random. The mummy prefab whose Index equals that coffin's Index is then
 * spawned at the mummy position. The mummy's click-down and click-up events play pickup and
 * putdown sounds; matching happens when the mummy is dropped.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Linq;

public class MG_Coffin : MonoBehaviour
{
    [SerializeField] private SoundManagerScript _snd;

    [SerializeField] private GameObject[] _coffins;
    [SerializeField] private GameObject[] _mummies;

    [SerializeField] private Transform[] _coffinPositions;
    [SerializeField] private Transform _mummyPosition;

    private GameObject[] _coffinSample;

    private void Start()
    {
        _coffinSample = _coffins.Shuffle().Take(3).ToArray();

        for(int i = 0; i < _coffinPositions.Length; i++)
        {
            // Loops over _coffinPositions.Length, so there can be at most three positions, or
            // indexing the three-item sample fails.
            Instantiate(_coffinSample[i], _coffinPositions[i].position, Quaternion.identity, transform);
        }

        var desiredMummy = _coffinSample.Shuffle().First();
        var mummyIndex = desiredMummy.GetComponent<MG_Coffin_Coffin>().Index;
        var mummy = Instantiate(_mummies.First(x => x.GetComponent<MG_Coffin_Mummy>().Index == mummyIndex), _mummyPosition.position, Quaternion.identity, transform);

        mummy.GetComponent<CursorObject>()._onClickDown.AddListener(PlayPickup);
        mummy.GetComponent<CursorObject>()._onClickUp.AddListener(PlayPutDown);
    }

    private void PlayPickup()
    {
        _snd.PlaySoundSimple("pickup");
    }

    private void PlayPutDown()
    {
        _snd.PlaySoundSimple("putdown");
    }
}
