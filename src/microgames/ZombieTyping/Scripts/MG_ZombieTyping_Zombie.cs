/*
 * Links one spawned zombie or vase to its MG_ZombieTyping, which must be set through Init before
 * any hit call. Hits are passed on to the owner. A kill squishes the zombie, waits 0.2 s, hides
 * the sprite and reports the kill.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MG_ZombieTyping_Zombie : MonoBehaviour
{
    [SerializeField] SpriteRenderer _zombieSprite;
    [SerializeField] Squishy3D _squish;

    MG_ZombieTyping _mg;

    public void Init(MG_ZombieTyping mg)
    {
        _mg = mg;
    }

    public void HitZombie() { _mg.Hit();  }
    public void HitVase() { _mg.HitVase(); }

    public void KillZombie() { StartCoroutine(KillCor()); }
    IEnumerator KillCor()
    {
        _squish.Squish();
        yield return new WaitForMicroGameSeconds(0.2f);
        _zombieSprite.enabled = false;
        _mg.KillZombie();
    }

    void Update()
    { }
}
