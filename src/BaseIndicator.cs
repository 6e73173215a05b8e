/*
 * Holds a boolean state and maps it to SetStateOn or SetStateOff, which subclasses override to
 * show the state, chaining to the base for children. inverted swaps which handler runs. latching
 * drops every false SetState, so only OverrideState or Init can turn a latched indicator off.
 */
using UnityEngine;

public class BaseIndicator : MonoBehaviour
{
    /// <summary>
    /// If a child receives a false state, these settings determine output.
    /// </summary>
    public bool latching = false; // Child does not inititate an off event.
    public bool inverted = false; // Child never initiates an on event.

    public BaseIndicator[] childIndicators;

    private bool _state = false;

    public virtual void Awake()
    {
    }

    public virtual void Start()
    {
    }

    public virtual void Init(bool startingState)
    {
        _state = startingState;
        OnStateChanged();
    }

    /// <summary>
    /// Unlike SetState, this skips the latching check and runs the handler even when the state is
    /// unchanged.
    /// </summary>
    public void OverrideState(bool state)
    {
        _state = state;
        OnStateChanged();
    }

    public void SetState(bool inState)
    {
        // Restrict sets
        if (inState == false && latching)
        {
            return;
        }

        // Equal repeated sets do nothing: SetState(true) twice runs SetStateOn once.
        if (inState != _state)
        {
            _state = inState;
            OnStateChanged();
        }
    }

    private void OnStateChanged()
    {
        if (_state)
        {
            if (inverted)
            {
                SetStateOff();
            }
            else
            {
                SetStateOn();
            }
        }
        else
        {
            if (inverted)
            {
                SetStateOn();
            }
            else
            {
                SetStateOff();
            }
        }
    }

    virtual protected void SetStateOn()
    {
        SetChildrenState(true);
    }

    virtual protected void SetStateOff()
    {
        SetChildrenState(false);
    }

    virtual protected void SetChildrenState(bool state)
    {
        foreach (var child in childIndicators)
        {
            child.SetState(state);
        }
    }
}
