/*
 * Lets the player carry a movable prop to a new spot, using two states told apart by whether a
 * hologram exists. With no hologram, ModeUpdate raycasts for an IAmMovable; on left click it
 * stores the prop's handle and spawns a copy of its prefab with scripts and colliders disabled.
 * With a hologram, it finds a surface under the cursor while the carried prop's own colliders are
 * off and shows the hologram there. A left click then queues a MovePropData input action, so the
 * world changes only through that action. Right click, deactivation or a vanished prop destroys
 * the hologram.
 */
using System.Linq;
using UnityEngine;

// Picks up a movable prop and places it elsewhere, showing a hologram of it meanwhile.
public class MoveObjectInteraction : InteractionMode
{
    public float interactionRange = 10f;

    private PropHandle picked;
    private GameObject hologram;

    public override string GetUIID()
    {
        return "move-mode";
    }

    public override string GetEnglishName()
    {
        return "Machine moving mode";
    }

    public override void DeactivateMode()
    {
        base.DeactivateMode();
        Drop();
    }

    private void Drop()
    {
        // Destroying the hologram is what ends carrying; picked is left as it is and gets
        // overwritten on the next pick-up.
        if (hologram)
            Destroy(hologram);
        hologram = null;
    }

    public override unsafe void ModeUpdate()
    {
        World world = SystemHolder.instance.world;
        Ray ray = new Ray(interactorTransform.position, interactorTransform.forward);
        if (hologram == null)
        {
            IAmMovable movable = null;
            if (Physics.Raycast(ray, out RaycastHit hit, interactionRange))
                movable = hit.collider.GetComponentInParent<IAmMovable>();
            // tryGet gives null when the handle no longer names a live prop, and then no prompt is
            // shown.
            Prop* prop = movable == null ? null : world.tryGet(movable.GetHandle());
            ChangeLeftClickPrompt(prop == null ? "" : "LMB: pick up " + PropPrototypes.instance[prop->prototypeId].name);
            ChangeRightClickPrompt("");
            if (prop != null && Input.GetMouseButtonDown(0))
            {
                picked = movable.GetHandle();
                hologram = Utils.instantiateWithAllMonoBehavioursDisabled(PropPrototypes.instance[prop->prototypeId].prefab.gameObject, null);
                // the hologram must not catch the cursor's ray
                foreach (var collider in hologram.GetComponentsInChildren<Collider>(true))
                    collider.enabled = false;
            }
            return;
        }

        Prop* pickedProp = world.tryGet(picked);
        // the carried prop is no surface for itself
        PropBehaviour pickedBody = SystemHolder.instance.syncer.propSyncer.tryGet(picked);
        // Only colliders that were enabled are collected, so switching them back on afterwards
        // leaves the disabled ones as they were.
        Collider[] own = pickedBody == null ? new Collider[0] : pickedBody.GetComponentsInChildren<Collider>().Where(c => c.enabled).ToArray();
        foreach (var collider in own)
            collider.enabled = false;
        var info = Utils.GetAttachSurfaceAtCursor(ray.origin, ray.direction, interactionRange, LayerMask.GetMask("Default", "Floor", "Furniture"));
        foreach (var collider in own)
            collider.enabled = true;
        hologram.SetActive(info.valid);
        if (info.valid)
        {
            hologram.transform.position = info.position;
            hologram.transform.eulerAngles = Utils.alignObjectToSurface(info.normal);
        }
        ChangeLeftClickPrompt(info.valid ? "LMB: place" : "");
        ChangeRightClickPrompt("RMB: cancel");

        // This runs after the hologram has been positioned, so a prop that no longer resolves ends
        // carrying in the same frame.
        if (pickedProp == null || Input.GetMouseButtonDown(1))
        {
            Drop();
        }
        else if (info.valid && Input.GetMouseButtonDown(0))
        {
            SystemHolder.instance.inputActionManager.add(new MovePropData()
            {
                prop = new PropNetworkIdentifier(pickedProp),
                position = info.position,
                eulerRotation = Utils.alignObjectToSurface(info.normal)
            });
            Drop();
        }
    }
}
