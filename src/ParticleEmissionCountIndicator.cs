/*
 * Maps a state above zero to an emission rate between minEmission and maxEmission and plays the
 * system; zero stops it and clears live particles.
 */
using UnityEngine;

public class ParticleEmissionCountIndicator : BaseContinuousIndicator
{
    private ParticleSystem _system;

    public float minEmission = 1.0f;
    public float maxEmission = 4.0f;

    private float _variableEmission;

    private void Awake()
    {
        _system = GetComponent<ParticleSystem>();
        // The range is fixed at Awake: min 1, max 4 and state 0.5 give 0.5 * 3 + 1 = 2.5 per
        // second.
        _variableEmission = maxEmission - minEmission;
    }

    public override void SetState(float newState)
    {
        base.SetState(newState);

        var emission = _system.emission;
        if (state > 0)
        {
            emission.rateOverTime = (state * _variableEmission) + minEmission;

            if (!_system.isPlaying)
            {
                _system.Play();
            }
        }
        else
        {
            _system.Stop();
            _system.Clear();
        }
    }
}
