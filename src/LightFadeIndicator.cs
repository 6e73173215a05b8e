/*
 * Fades lights between offIntensity and onIntensity by replacing the base tween with one over that
 * range, then copying progress into every light while it plays.
 */
using DG.Tweening;
using UnityEngine;

public class LightFadeIndicator : BaseTweenIndicator
{
    public Light[] _lights;
    public float onIntensity = 1;
    public float offIntensity;

    public override void Start()
    {
        base.Start();

        // An empty inspector array falls back to every child light, found once at Start.
        if (_lights.Length == 0)
        {
            _lights = GetComponentsInChildren<Light>();
        }

        foreach (var light in _lights)
        {
            light.intensity = offIntensity;
        }

        tween = DOTween.To(delegate(float x) { progress = x; }, offIntensity, onIntensity, duration);
        tween.SetEase(ease);

        tween.SetAutoKill(false);
    }

    private void Update()
    {
        if (tween.IsPlaying())
        {
            if (_lights != null)
            {
                foreach (var light in _lights)
                {
                    light.intensity = progress;
                }
            }
        }
    }
}
