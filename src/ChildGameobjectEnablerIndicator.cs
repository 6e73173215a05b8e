/*
 * Shows the on state by activating every direct child of this object and the off state by
 * deactivating them all.
 */
using UnityEngine;

public class ChildGameobjectEnablerIndicator : BaseIndicator
{
    public override void Start()
    {
        base.Start();
        // Starts in the shown off state, which is shown when inverted, without changing the stored
        // state.
        if (inverted)
        {
            SetStateOn();
        }
        else
        {
            SetStateOff();
        }
    }

    override protected void SetStateOn()
    {
        base.SetStateOn();

        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(true);
        }
    }

    override protected void SetStateOff()
    {
        base.SetStateOff();

        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(false);
        }
    }
}
