/*
 * Scales particle start lifetime by state from the constant read at Awake: base 2 s and state 0.25
 * give 0.5 s; state 0 gives zero.
 */
using UnityEngine;

public class ParticleLifetimeIndicator : BaseContinuousIndicator
{
    private ParticleSystem _system;

    private float _baseLifetime;

    private void Awake()
    {
        _system = GetComponent<ParticleSystem>();
        _baseLifetime = _system.main.startLifetime.constant;
    }

    public override void SetState(float newState)
    {
        base.SetState(newState);

        var main = _system.main;
        main.startLifetimeMultiplier = state * _baseLifetime;
    }
}
