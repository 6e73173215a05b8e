/*
 * Sets the particle start colour by sampling the gradient at the value passed in; only newly
 * emitted particles take it.
 */
using UnityEngine;

public class ParticleContinuousColorIndicator : BaseContinuousIndicator
{
    private ParticleSystem _system;

    public Gradient gradient;

    private void Awake()
    {
        _system = GetComponent<ParticleSystem>();
    }

    public override void SetState(float newState)
    {
        base.SetState(newState);

        var main = _system.main;
        main.startColor = gradient.Evaluate(newState);
    }
}
