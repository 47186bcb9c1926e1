/*
 * Represents one credit block: a title and a vertical list of reusable name texts. The block
 * scrolls up at the shared Credits speed and deactivates once its last name passes a height limit,
 * which returns it to the Credits pool. GetNextSpawnPos tells Credits where the following block
 * may start.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Credits_Entry : MonoBehaviour
{
    [SerializeField]
    private TextMeshPro _title;

    [SerializeField]
    private GameObject _nameEntryPrefab;

    [SerializeField]
    private VerticalLayoutGroup _nameContainer;

    [SerializeField]
    private RectTransform _rect;

    [SerializeField]
    private float _maxY;

    [SerializeField]
    private float _padding;


    List<TextMeshPro> _nameObjects = new List<TextMeshPro>();
    private int _finalIndex;

    /// <summary>
    /// Name texts left over from a longer earlier entry stay inactive. The forced canvas update and
    /// the layout-group toggle rebuild the layout so the last name's corners are current for
    /// GetNextSpawnPos. _finalIndex must point at a name, so an entry needs at least one.
    /// </summary>
    public void SetEntry(string title, string[] names)
    {
        _title.text = title;

        for(int i = 0; i < names.Length; i++)
        {
            if(i < _nameObjects.Count)
            {
                _nameObjects[i].text = names[i];
                _nameObjects[i].gameObject.SetActive(true);
            }
            else
            {
                TextMeshPro tmp = Instantiate(_nameEntryPrefab, _nameContainer.transform).GetComponent<TextMeshPro>();
                tmp.text = names[i];
                _nameObjects.Add(tmp);
            }
            _finalIndex = i;
            Canvas.ForceUpdateCanvases();
            _nameContainer.enabled = false;
            _nameContainer.enabled = true;
        }

        _rect.anchorMin = new Vector2(0.5f, 1);
        _rect.anchorMax = new Vector2(0.5f, 1);
        _rect.pivot = new Vector2(0.5f, 1);
    }

    private void FixedUpdate()
    {
        // Dividing by 1/60 makes CreditsSpeed a per-1/60 s step. With a 0.02 s fixed step and a
        // speed of 0.05, the block moves 0.06 each step.
        transform.position += Vector3.up * Credits.Instance.CreditsSpeed * Time.deltaTime / 0.016666668f;

        if(_nameObjects[_finalIndex].transform.position.y > _maxY)
        {
            gameObject.SetActive(false);
            _nameObjects.ForEach(x => x.gameObject.SetActive(false));
        }
    }

    internal Vector3 GetNextSpawnPos()
    {
        Vector3[] corners = new Vector3[4];
        // Corner 0 is the bottom-left. Its x is replaced with the name's centre x so the next
        // block lines up horizontally.
        _nameObjects[_finalIndex].rectTransform.GetWorldCorners(corners);
        Vector3 lower = corners[0];
        lower.x = _nameObjects[_finalIndex].transform.position.x;

        return lower + Vector3.down * _padding;
    }
}
