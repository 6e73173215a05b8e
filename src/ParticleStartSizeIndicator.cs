/*
 * Scales particle start size by state relative to the multiplier read at Awake: base 3 and state
 * 0.5 give 1.5, for new particles only.
 */
using UnityEngine;

public class ParticleStartSizeIndicator : BaseContinuousIndicator
{
    private ParticleSystem _system;

    private float _baseStartSize;

    private void Awake()
    {
        _system = GetComponent<ParticleSystem>();
        _baseStartSize = _system.main.startSizeMultiplier;
    }

    public override void SetState(float newState)
    {
        base.SetState(newState);

        var main = _system.main;
        main.startSizeMultiplier = state * _baseStartSize;
    }
}
