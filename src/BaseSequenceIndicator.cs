/*
 * Each state change kills the last DOTween sequence, builds a fresh one and plays it; subclasses
 * override the Build methods to fill it, and the base versions only log.
 */
using DG.Tweening;
using UnityEngine;

public class BaseSequenceIndicator : BaseIndicator
{
    protected Sequence sequence;

    override protected void SetStateOn()
    {
        // Build must run before playing because it assigns the field that PlayForward uses.
        sequence?.Kill();
        BuildToSequence();
        sequence.PlayForward();
    }

    override protected void SetStateOff()
    {
        sequence?.Kill();
        BuildFromSequence();
        sequence.PlayForward();
    }

    virtual protected void BuildToSequence()
    {
        sequence = DOTween.Sequence();
        sequence.AppendCallback(delegate()
        {
            Debug.Log("Sequence Indicator on "+gameObject.name+" playing its ToSequence");
        });
    }

    virtual protected void BuildFromSequence()
    {
        sequence = DOTween.Sequence();
        sequence.AppendCallback(delegate()
        {
            Debug.Log("Sequence Indicator on "+gameObject.name+" playing its FromSequence");
        });
    }

    void OnDestroy()
    {
        sequence.Kill();
    }
}
