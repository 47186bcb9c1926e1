/*
 * Spawns note objects from a reusable pool at this transform's position, either on a repeating
 * timer started in Start or on demand through SpawnNote. The timer loop stops once the main camera
 * reports a microgame showing during gameplay, and each spawn also squishes the optional
 * Squishy3D.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class NoteParticleSpawner : MonoBehaviour
{
    [SerializeField]
    private bool _auto = true;

    [SerializeField]
    private GameObject _notePrefab;

    [SerializeField]
    private float _delayInSeconds;

    [SerializeField]
    private Squishy3D _squish;

    private List<GameObject> _notes = new List<GameObject>();

    private void Start()
    {
        if (_auto)
        {
            StartCoroutine(NoteCor());
        }
    }

    private IEnumerator NoteCor()
    {
        while (!MainCameraScript.Instance.ShowingMicroGameDuringGameplay)
        {
            SpawnNote();

            yield return new WaitForSeconds(_delayInSeconds);
        }
    }

    public void SpawnNote()
    {
        // Reuses the first inactive pooled note. A new instance is created and added to the list
        // only when every pooled note is active.
        var newNote = _notes.FirstOrDefault(x => !x.activeSelf);

        if (!newNote)
        {
            newNote = Instantiate(_notePrefab, transform);
            _notes.Add(newNote);
        }
        else
        {
            newNote.SetActive(true);
        }

        newNote.transform.position = transform.position;

        _squish?.Squish();
    }
}
