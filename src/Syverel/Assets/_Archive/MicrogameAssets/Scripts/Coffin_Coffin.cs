/*
 * A coffin that judges a dropped mummy. A matching Index reveals the coffin's own mummy object,
 * squishes the coffin and wins. Any other index shakes the coffin and loses. The returned bool
 * tells the caller which happened.
 */
using UnityEngine;
using UnityEngine.Events;

public class MG_Coffin_Coffin : MonoBehaviour
{
    public int Index;

    [SerializeField] private GameObject _mummy;
    [SerializeField] private ShakeScript _shake;

    public bool TryMatchMummy(int mummyIndex)
    {
        if(mummyIndex == Index)
        {
            _mummy.gameObject.SetActive(true);
            GetComponent<Squishy3D>().Squish();
            MicrogameController.Instance.SetGameState(MicrogameController.GameState.Won, false, 0f, 1f);
            return true;
        }

        _shake.Shake(-1f, -1f);
        MicrogameController.Instance.SetGameState(MicrogameController.GameState.Lost, false, 0f, 1f);
        return false;
    }
}
