/*
 * Plays its SE clip once through the shared SoundManager instance.
 */
using UnityEngine;

public class HealEffectController : EffectController
{
    protected override void PlaySE()
    {
        SoundManager.Instance.PlayOneShot( SE );
    }
}
