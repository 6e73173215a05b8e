/*
 * Player tool mode for building platform segments between a start point and an end point.
 * ModeUpdate runs every frame: it reads the scroll wheel to adjust reach, then raycasts for an
 * existing platform and an attach surface. It then computes start and end positions, refreshes the
 * prompts and two hologram previews, and finally handles clicks. A first left click stores
 * startPosition, and a second valid left click queues a PlacePlatformData action and clears it.
 * Right click cancels, or with no start it queues deletion of the platform under the cursor.
 * SetupMode must run first because it creates the holograms.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class PlatformInteraction : InteractionMode
{
    const float maxInteractionRange = 30.0f;
    const float minInteractionRange = 3.0f;
    const float interactionRangeStep = 1.0f;
    const float maxSegmentLength = 15.0f;
    /// <summary>
    /// Scroll-adjusted reach, kept between 3 and 30 by ModeUpdate.
    /// </summary>
    private float _currentInteractionRange = maxInteractionRange;
    /// <summary>
    /// With no start chosen, reach is fixed at maxSegmentLength (15). Once a start exists, the
    /// scroll value is used, which is 30 by default.
    /// </summary>
    private float currentInteractionRange { get { return startPosition.isInvalid() ? PlatformInteraction.maxSegmentLength : _currentInteractionRange; } }

    private PlatformHologram platformHologramStart;
    private PlatformHologram platformHologramEnd;

    /// <summary>
    /// INVALID means no segment is in progress, and most branches below test this first.
    /// </summary>
    private PlatformPointNetworkIdentifier startPosition = PlatformPointNetworkIdentifier.INVALID;

    public override void SetupMode(VisualElement root, string toolInfoElementName)
    {
        base.SetupMode(root, toolInfoElementName);

        var prefab = Resources.Load<PlatformHologram>("PlatformHologram");
        SUtil.ReleaseAssert(prefab != null);

        // Both previews are clones of one prefab, and their parts stay hidden until
        // updateHolograms shows them.
        platformHologramStart = GameObject.Instantiate<PlatformHologram>(prefab);
        platformHologramEnd = GameObject.Instantiate<PlatformHologram>(prefab);

        platformHologramStart.landing.SetActive(false);
        platformHologramStart.strip.SetActive(false);
        platformHologramEnd.landing.SetActive(false);
        platformHologramEnd.strip.SetActive(false);
    }

    public override string GetUIID()
    {
        return "platform-mode";
    }

    public override string GetEnglishName()
    {
        return "Platform manipulation mode";
    }

    public override void DeactivateMode()
    {
        base.DeactivateMode();

        // Clearing the start point drops any half-built segment, so reactivating the mode begins
        // fresh.
        startPosition = PlatformPointNetworkIdentifier.INVALID;

        platformHologramStart.landing.SetActive(false);
        platformHologramStart.strip.SetActive(false);
        platformHologramEnd.landing.SetActive(false);
        platformHologramEnd.strip.SetActive(false);
    }

    /// <summary>
    /// Picks the left and right click prompts from the current state. In the started branch the
    /// order of checks sets priority: a too-long segment message wins over the grounding message,
    /// which wins over platform targeting.
    /// </summary>
    unsafe void updateToolLabels(
        Prop* targetPlatform,
        bool targetPlatformIsInvalidConnectionTarget,
        Utils.PlacementInfo attachSurfaceAtCursor,
        bool segmentTooLong,
        bool tryingToPlaceSecondFloatingPlatform)
    {
        if (startPosition.isInvalid())
        {
            if (targetPlatform != null)
            {
                // Without a start, a platform that already has a next link cannot be extended, so
                // no left-click prompt is shown.
                if (targetPlatformIsInvalidConnectionTarget)
                {
                    ChangeLeftClickPrompt("");
                }
                else
                {
                    ChangeLeftClickPrompt("LMB: extend platform");
                }

                ChangeRightClickPrompt("RMB: delete platform");
            }
            else
            {
                if (attachSurfaceAtCursor.valid)
                {
                    ChangeLeftClickPrompt("LMB: start platform");
                }
                else
                {
                    ChangeLeftClickPrompt("");
                }

                ChangeRightClickPrompt("");
            }
        }
        else
        {
            if (segmentTooLong)
            {
                ChangeLeftClickPrompt("Segment too long");
            }
            else if (tryingToPlaceSecondFloatingPlatform)
            {
                ChangeLeftClickPrompt("Next segment must be grounded");
            }
            else if (targetPlatform != null)
            {
                if (targetPlatformIsInvalidConnectionTarget)
                {
                    ChangeLeftClickPrompt("");
                }
                else
                {
                    ChangeLeftClickPrompt("LMB: connect platform");
                }
            }
            else if (attachSurfaceAtCursor.valid)
            {
                ChangeLeftClickPrompt("LMB: place platform");
            }
            else
            {
                ChangeLeftClickPrompt("");
            }

            ChangeRightClickPrompt("RMB: cancel platform");
        }
    }

    /// <summary>
    /// Moves and shows the two previews. A point equal to INVALID_VECTOR3 leaves that hologram
    /// where it was and hides its parts.
    /// </summary>
    void updateHolograms(PlatformBehaviour targetPlatformBehaviour, Vector3 finalStart, Vector3 finalEnd, bool placementError)
    {
        if (finalStart != Utils.INVALID_VECTOR3)
        {
            platformHologramStart.transform.position = finalStart;
        }

        if (finalEnd != Utils.INVALID_VECTOR3)
        {
            platformHologramEnd.transform.position = finalEnd;
            platformHologramEnd.strip.transform.position = finalEnd;
            // The strip is anchored at the end and stretched along its local z toward the start.
            // For example, points 5 apart give a scale of (1, 1, 5).
            platformHologramEnd.strip.transform.LookAt(finalStart);
            platformHologramEnd.strip.transform.localScale = new Vector3(1.0f, 1.0f, Vector3.Distance(finalStart, finalEnd));
        }

        // The start landing appears only for a surface start, not when starting from an existing
        // platform.
        platformHologramStart.landing.SetActive(finalStart != Utils.INVALID_VECTOR3 && !startPosition.isPlatform);
        // The end landing is hidden when the end snaps to an existing platform.
        platformHologramEnd.landing.SetActive(finalEnd != Utils.INVALID_VECTOR3 && targetPlatformBehaviour == null);
        platformHologramEnd.strip.SetActive(finalEnd != Utils.INVALID_VECTOR3);

        platformHologramStart.setError(placementError);
        platformHologramEnd.setError(placementError);
    }

    /// <summary>
    /// Result of calculateFinalPositions. endIdentifier says what the end attaches to, end is its
    /// resolved position, and INVALID_VECTOR3 marks a missing point.
    /// </summary>
    struct FinalPositions
    {
        public Vector3 start;
        public Vector3 end;
        public PlatformPointNetworkIdentifier endIdentifier;
    }

    /// <summary>
    /// Without a start, it produces only a preview start on a surface, and never over an existing
    /// platform. With a start, the end is chosen in this order: the platform under the cursor if it
    /// lies within maxSegmentLength, else the surface at the cursor, else a floating point at the
    /// current reach along the view ray.
    /// </summary>
    unsafe FinalPositions calculateFinalPositions(PlatformBehaviour targetPlatformBehaviour, Utils.PlacementInfo attachSurfaceAtCursor)
    {
        var world = SystemHolder.instance.world;

        FinalPositions fp = new FinalPositions()
        {
            start = Utils.INVALID_VECTOR3,
            end = Utils.INVALID_VECTOR3,
            endIdentifier = PlatformPointNetworkIdentifier.INVALID
        };

        if (startPosition.isInvalid())
        {
            if (attachSurfaceAtCursor.valid &&
                targetPlatformBehaviour == null)
            {
                fp.start = calculateOffsetPosition(attachSurfaceAtCursor);
            }
        }
        else
        {
            if (startPosition.isPlatform)
            {
                // A start platform that has since been removed resolves to INVALID_VECTOR3, which
                // leaves both start and end unset.
                fp.start = startPosition.u.platform.tryGet(world) != null ? startPosition.u.platform.tryGet(world)->position : Utils.INVALID_VECTOR3;
            }
            else
            {
                fp.start = startPosition.u.position;
            }

            if (fp.start != Utils.INVALID_VECTOR3)
            {
                if (targetPlatformBehaviour != null && targetPlatformBehaviour.tryGetProp() != null)
                {
                    fp.endIdentifier = new PlatformPointNetworkIdentifier(targetPlatformBehaviour.tryGetProp());
                    var v = fp.endIdentifier.getPosition(world);
                    // Compares squared lengths. With maxSegmentLength 15, a platform more than 15
                    // units away (over 225 squared) is dropped as a target.
                    if (v == Utils.INVALID_VECTOR3 || (v - fp.start).sqrMagnitude > PlatformInteraction.maxSegmentLength * PlatformInteraction.maxSegmentLength)
                    {
                        fp.endIdentifier = PlatformPointNetworkIdentifier.INVALID;
                    }
                }

                if (fp.endIdentifier.getPosition(world) == Utils.INVALID_VECTOR3 && attachSurfaceAtCursor.valid)
                {
                    // Surface points pass true here and the floating point below passes false;
                    // ModeUpdate reads this flag as grounded on the end.
                    fp.endIdentifier = new PlatformPointNetworkIdentifier(calculateOffsetPosition(attachSurfaceAtCursor), true);
                }
            }
        }

        if (fp.start != Utils.INVALID_VECTOR3 && !startPosition.isInvalid())
        {
            if (fp.endIdentifier.getPosition(world) == Utils.INVALID_VECTOR3)
            {
                // With nothing to attach to, the end floats in front of the player at the current
                // reach, 30 units by default.
                fp.endIdentifier = new PlatformPointNetworkIdentifier(interactorTransform.position + interactorTransform.forward * currentInteractionRange, false);
            }
        }

        fp.end = fp.endIdentifier.getPosition(world);

        return fp;
    }

    /// <summary>
    /// Lifts the point off the surface along its normal. The offset is 0.1 on a floor or ceiling
    /// (|normal.y| = 1) and 1.0 on a wall (normal.y = 0); for example, normal.y 0.5 gives 0.55.
    /// </summary>
    static Vector3 calculateOffsetPosition(Utils.PlacementInfo attachSurface)
    {
        float normalAlignment = Mathf.Abs(attachSurface.normal.y);
        float offset = Mathf.Lerp(1.0f, 0.1f, normalAlignment);

        return attachSurface.position + (attachSurface.normal * offset);
    }

    /// <summary>
    /// Raycasts the Furniture layer within the current reach and returns the PlatformBehaviour on
    /// the hit collider's parent. It returns null when nothing is hit, the collider has no parent,
    /// or the parent lacks that component.
    /// </summary>
    PlatformBehaviour getPlatformUnderCursor()
    {
        RaycastHit hit;
        bool raycast = Physics.Raycast(new Ray(interactorTransform.position, interactorTransform.forward), out hit, currentInteractionRange, LayerMask.GetMask("Furniture"));

        if (raycast && hit.collider.gameObject.transform.parent != null)
        {
            return hit.collider.gameObject.transform.parent.gameObject.GetComponent<PlatformBehaviour>();
        }

        return null;
    }

    public override unsafe void ModeUpdate()
    {
        float scroll = Input.GetAxis("Mouse ScrollWheel");
        if (scroll != 0)
        {
            // Each scroll step moves reach by one unit, clamped to 3..30. For example, scrolling
            // up at 30 stays at 30.
            _currentInteractionRange = System.Math.Clamp(_currentInteractionRange + (scroll > 0 ? interactionRangeStep : -interactionRangeStep), minInteractionRange, maxInteractionRange);
        }

        var world = SystemHolder.instance.world;
        var targetPlatformBehaviour = getPlatformUnderCursor();
        Prop* targetPlatform = targetPlatformBehaviour != null ? targetPlatformBehaviour.tryGetProp() : null;
        var attachSurfaceAtCursor = Utils.GetAttachSurfaceAtCursor(interactorTransform.position, interactorTransform.forward, currentInteractionRange, LayerMask.GetMask("Default", "Floor"));

        bool targetPlatformIsInvalidConnectionTarget = false;
        if (targetPlatform != null)
        {
            // Without a start, a platform is an invalid target if it already has a next link. With
            // a start, it is invalid if it is the start platform itself or already has a previous
            // link. This way the tool never offers a second next or previous link.
            targetPlatformIsInvalidConnectionTarget = startPosition.isInvalid()
                ? world.tryGet(targetPlatform->data.platform.next) != null
                : (startPosition.isPlatform && startPosition.u.platform.handle == targetPlatform->getHandleToSelf()) || world.tryGet(targetPlatform->data.platform.previous) != null;
        }

        var fp = calculateFinalPositions(targetPlatformBehaviour, attachSurfaceAtCursor);
        // Checked again here because surface and floating ends are found at reach up to 30, while
        // segments are limited to 15.
        bool segmentTooLong = fp.start != Utils.INVALID_VECTOR3 && fp.end != Utils.INVALID_VECTOR3 && Vector3.Distance(fp.start, fp.end) > maxSegmentLength;
        Prop* startPlatform = startPosition.isPlatform ? startPosition.u.platform.tryGet(world) : null;
        // A start platform's own grounded flag is used; a surface start uses the flag stored in
        // startPosition.
        bool startGrounded = startPlatform != null ? startPlatform->data.platform.grounded : startPosition.grounded;
        // Blocks going from an ungrounded start to an ungrounded free end, while ending on an
        // existing platform is still allowed.
        bool tryingToPlaceSecondFloatingPlatform = !startPosition.isInvalid() && !startGrounded && !fp.endIdentifier.isPlatform && !fp.endIdentifier.grounded;

        updateToolLabels(targetPlatform, targetPlatformIsInvalidConnectionTarget, attachSurfaceAtCursor, segmentTooLong, tryingToPlaceSecondFloatingPlatform);
        updateHolograms(targetPlatformBehaviour, fp.start, fp.end, segmentTooLong || tryingToPlaceSecondFloatingPlatform);

        if (startPosition.isInvalid())
        {
            if (Input.GetMouseButtonDown(0))
            {
                // When a platform is under the cursor, fp.start is INVALID_VECTOR3. So clicking a
                // platform that cannot be extended starts nothing.
                if (targetPlatform != null && !targetPlatformIsInvalidConnectionTarget)
                {
                    startPosition = new PlatformPointNetworkIdentifier(targetPlatform);
                }
                else if (fp.start != Utils.INVALID_VECTOR3)
                {
                    startPosition = new PlatformPointNetworkIdentifier(fp.start, true);
                }
            }
            else if (Input.GetMouseButtonDown(1) && targetPlatform != null)
            {
                // Deletion is queued as an action for the world to apply, not performed here.
                SystemHolder.instance.inputActionManager.add(new DeletePropData() { prop = new PropNetworkIdentifier(targetPlatform) });
            }
        }
        else if (Input.GetMouseButtonDown(0))
        {
            // Placement needs every check behind the prompts to pass. The start is cleared only
            // after queuing, so a rejected click keeps the segment in progress.
            if (!segmentTooLong && !tryingToPlaceSecondFloatingPlatform && !targetPlatformIsInvalidConnectionTarget && fp.end != Utils.INVALID_VECTOR3)
            {
                SystemHolder.instance.inputActionManager.add(new PlacePlatformData() { start = startPosition, end = fp.endIdentifier });
                startPosition = PlatformPointNetworkIdentifier.INVALID;
            }
        }
        else if (Input.GetMouseButtonDown(1))
        {
            startPosition = PlatformPointNetworkIdentifier.INVALID;
        }
    }
}
