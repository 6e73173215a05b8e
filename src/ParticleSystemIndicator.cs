/*
 * Plays this object's particle system on on; off stops it only when it loops, and clears live
 * particles when killOnStop is set.
 */
using UnityEngine;

public class ParticleSystemIndicator : BaseIndicator
{
    private ParticleSystem _particleSystem;

    public bool loopingParticles = true;

    public bool killOnStop;

    public override void Awake()
    {
        base.Awake();

        _particleSystem = GetComponent<ParticleSystem>();
    }

    override protected void SetStateOn()
    {
        _particleSystem.Play();
        base.SetStateOn();
    }

    override protected void SetStateOff()
    {
        if (loopingParticles)
        {
            // Non-looping bursts are left to finish on their own.
            _particleSystem.Stop();
        }

        if (killOnStop)
        {
            _particleSystem.Clear();
        }

        base.SetStateOff();
    }
}
