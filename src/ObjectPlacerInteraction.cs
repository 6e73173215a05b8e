/*
 * Lets the player spawn and delete props while looking at surfaces. Each frame, Q cycles the
 * prototype, and a hologram copy of the chosen prefab follows the surface under the cursor. A left
 * click queues a place-prop action, but only while the hologram is shown. A right click queues
 * deletion of a prop hit by a ray. The hologram is created on first use and destroyed when the
 * prototype changes or the mode is deactivated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UIElements;

public class ObjectPlacerInteraction : InteractionMode
{
    private PropPrototypeId propPrototypeId;

    public float maxPlacementDistance = 5f;

    public GameObject placeableHologram;
    private PropBehaviour hologram;

    public LayerMask layersToCheck;

    private Utils.PlacementInfo lastInfo;

    public override string GetUIID()
    {
        return "spawn-mode";
    }

    public override string GetEnglishName()
    {
        return "Spawn Prop mode";
    }

    public override void SetupMode(VisualElement root, string toolInfoElementName)
    {
        base.SetupMode(root, toolInfoElementName);

        // Each setup starts from the Reducer prototype.
        propPrototypeId = PropPrototypeId.Reducer;
    }

    public override void ActivateMode()
    {
        base.ActivateMode();
        // The mode text shows the enum name of the current prototype.
        ChangeModeText(propPrototypeId.ToString());
    }

    public override void DeactivateMode()
    {
        base.DeactivateMode();
        UnityEngine.Object.Destroy(hologram.gameObject);
        hologram = null;
    }

    /// <summary>
    /// Steps through the enum in value order, returning the first value greater than the current
    /// one and wrapping to the first after the last; with values 0, 1, 2, the value after 2 is 0.
    /// </summary>
    private PropPrototypeId GetNextPrototypeId()
    {
        if (propPrototypeId == Enum.GetValues(typeof(PropPrototypeId)).Cast<PropPrototypeId>().Last())
        {
            return Enum.GetValues(typeof(PropPrototypeId)).Cast<PropPrototypeId>().First();
        }
        else
        {
            return Enum.GetValues(typeof(PropPrototypeId)).Cast<PropPrototypeId>().First(e => e > propPrototypeId);
        }
    }

    public override void ModeUpdate()
    {
        if (Input.GetKeyDown(KeyCode.Q))
        {
            propPrototypeId = GetNextPrototypeId();
            ChangeModeText(propPrototypeId.ToString());
            // Dropping the old hologram makes DoPlacementHologram spawn one for the new prototype
            // in the same frame.
            if (hologram != null)
                UnityEngine.Object.Destroy(hologram.gameObject);
            hologram = null;
        }

        DoPlacementHologram();

        // The surface is queried here again with the same inputs as in DoPlacementHologram.
        Utils.PlacementInfo placementInfo = Utils.GetAttachSurfaceAtCursor(interactorTransform.position, interactorTransform.forward, maxPlacementDistance, layersToCheck);

        // The hologram is active only when this frame found a valid spot free of overlaps, so
        // clicks on blocked spots are ignored; the rotation is derived from the surface normal.
        if (Input.GetMouseButtonDown(0) && placementInfo.valid && hologram.gameObject.activeSelf)
        {
            SystemHolder.instance.inputActionManager.add(new PlacePropData()
            { 
                propPrototypeId = propPrototypeId,
                position = placementInfo.position,
                eulerRotation = Utils.alignObjectToSurface(placementInfo.normal)
            }
            );
        }
        else if (Input.GetMouseButtonDown(1))
        {
            // Only colliders on the Default layer within maxPlacementDistance count, and the
            // PropBehaviour must be on the hit collider's own object.
            if (Physics.Raycast(new Ray(interactorTransform.position, interactorTransform.forward), out RaycastHit hit, maxPlacementDistance, LayerMask.GetMask("Default")))
            {
                PropBehaviour propBehaviour = hit.collider.GetComponent<PropBehaviour>();
                if (propBehaviour)
                {
                    SystemHolder.instance.inputActionManager.add(new DeletePropData()
                    { prop = new PropNetworkIdentifier(propBehaviour)});
                }
            }
        }
        
    }

    /// <summary>
    /// Keeps the hologram at the cursor surface and shows it only where the prop would fit.
    /// </summary>
    private void DoPlacementHologram()
    {
        if (hologram == null)
        {
            SpawnHologram();
        }

        Utils.PlacementInfo placementInfo = Utils.GetAttachSurfaceAtCursor(interactorTransform.position, interactorTransform.forward, maxPlacementDistance, layersToCheck);
        
        bool foundValidTargetLocation = false;

        if (placementInfo.valid)
        {
            hologram.gameObject.SetActive(true);
            hologram.transform.position = placementInfo.position;
            // LookAt points the local forward axis along the normal; the 90-degree turn about X
            // then makes the local up axis point along the normal.
            hologram.transform.LookAt(placementInfo.position + placementInfo.normal);
            hologram.transform.Rotate(new Vector3(90, 0, 0));
            // A spot counts only if the main box collider overlaps no other Default-layer
            // collider.
            if (GetColliding(hologram.getMainCollider()).Count == 0)
            {
                lastInfo = placementInfo;
                foundValidTargetLocation = true;
            }
        }

        if (!foundValidTargetLocation)
        {
            hologram.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Builds the box in world space: size (2, 1, 2) at scale (1, 3, 1) gives half extents (1, 1.5,
    /// 1). The box's own object is filtered out of the results.
    /// </summary>
    private static List<Collider> GetColliding(BoxCollider box)
    {
        Vector3 worldCenter = box.transform.TransformPoint(box.center);
        Vector3 halfExtents = Vector3.Scale(box.size, box.transform.lossyScale) * 0.5f;


        var allOverlapping = Physics.OverlapBox(worldCenter, halfExtents, box.transform.rotation, LayerMask.GetMask("Default"));

        List<Collider> result = new List<Collider>();
        result.Capacity = allOverlapping.Length;

        foreach (Collider col in allOverlapping)
        {
            //ignore self
            if(col.gameObject != box.gameObject)
                result.Add(col);
        }

        return result;
    }

    private void SpawnHologram()
    {
        PropBehaviour prefabPropBehaviour = PropPrototypes.instance[propPrototypeId].prefab;
        // All MonoBehaviours start disabled, so the copy shows the model without running the
        // prop's scripts; it stays hidden until a valid spot is found.
        var hologramGO = Utils.instantiateWithAllMonoBehavioursDisabled(prefabPropBehaviour.gameObject, null);

        hologram = hologramGO.GetComponent<PropBehaviour>();
        hologram.gameObject.SetActive(false);
    }
}
