/*
 * Switches the particle start colour between onColor and the colour the system had at Awake; only
 * particles emitted afterwards take it.
 */
using UnityEngine;

public class ParticleColorIndicator : BaseIndicator
{
    private Color _offColor;

    public Color onColor = Color.red;

    public ParticleSystem system;

    public override void Awake()
    {
        base.Awake();

        // Captured before any state change, so off restores the colour the system was authored
        // with.
        _offColor = system.main.startColor.color;
    }

    override protected void SetStateOn()
    {
        base.SetStateOn();

        ParticleSystem.MainModule main = system.main;
        main.startColor = onColor;
    }

    override protected void SetStateOff()
    {
        base.SetStateOff();
        ParticleSystem.MainModule main = system.main;
        main.startColor = _offColor;
    }
}
