/*
 * Drives a 0..1 progress value with one paused, reusable tween that plays forward on on and
 * backward on off, reversing from its current point; subclasses read progress.
 */
using DG.Tweening;
using UnityEngine;

public class BaseTweenIndicator : BaseIndicator
{
    public float duration = 2;
    public Ease ease = Ease.Linear;

    protected Tween tween;
    protected float progress;

    public float firstTimeDelay;

    public override void Start()
    {
        tween = DOTween.To(delegate(float x) { progress = x; }, 0, 1, duration);
        tween.SetDelay(firstTimeDelay);
        tween.SetEase(ease);
        
        // Kept alive after finishing so later state changes can replay it.
        tween.SetAutoKill(false);
        tween.Pause();

        base.Start();
    }

    override protected void SetStateOn()
    {
        base.SetStateOn();
        tween.PlayForward();
    }

    override protected void SetStateOff()
    {
        base.SetStateOff();
        tween.PlayBackwards();
    }

    private void OnDestroy()
    {
        tween.Kill();
    }
}
