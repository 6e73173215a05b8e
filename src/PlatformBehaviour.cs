using System;
using UnityEngine;

public class PlatformBehaviour : PropBehaviour {
    // the strip used to represent this platform and it's connection to the next platform
    public GameObject strip;

    // the landing pad to help indicate which is the "down" direction
    public GameObject landing;

    public PlatformBehaviour() : base(PropPrototypeId.Platform) { }

    public void Update() {
        // disable update for a few frames
        const ulong mod = 12; // got to be careful if we mod it by too large an amount for a 30-tick/second game
        if ((ulong)gameObject.GetInstanceID() % mod != SystemHolder.instance.world.data.currentTick % mod) {
            return;
        }
        
        updateVisuals();
    }

    unsafe Prop* tryGetPlatform(PropHandle handle) {
        return SystemHolder.instance.world.tryGet(handle, PropPrototypeId.Platform);
    }

    public unsafe override void resetVisualisation() {
        updateVisuals();

        // also update our neighbours. We might have affected then and we might not have set them off earlier
        var p = tryGetPlatform(propHandle);

        var nextPlatform = SystemHolder.instance.syncer.propSyncer.tryGet(p->data.platform.next) as PlatformBehaviour;
        var previousPlatform = SystemHolder.instance.syncer.propSyncer.tryGet(p->data.platform.previous) as PlatformBehaviour;

        if (nextPlatform != null) {
            nextPlatform.updateVisuals();
        }

        if (previousPlatform != null) {
            previousPlatform.updateVisuals();
        }
    }

    void updateVisuals() {
        unsafe Prop* getLowerPlatform(Prop* w, Prop* x) {
            if (w == null) {
                return x;
            }

            if (x == null) {
                return w;
            }

            if (w->position.y < x->position.y) {
                return w;
            }

            return x;
        }

        unsafe {
            Prop* pA = null;
            Prop* pB = null;
            Prop* pP = null;
            Prop* pN = null;

            pA = tryGetPlatform(propHandle);

            if (pA != null) {
                pP = tryGetPlatform(pA->data.platform.previous);
                pB = tryGetPlatform(pA->data.platform.next);

                if (pB != null) {
                    pN = tryGetPlatform(pB->data.platform.next);
                }
            }

            if (pA == null || pB == null) {
                strip.SetActive(false);
            }

            if (pA == null || (pB == null && pP == null)) {
                return;
            }

            var lowerPlatform = getLowerPlatform(pB, pP);

            SUtil.ReleaseAssert(lowerPlatform != null);

            // assume the platform pieces are 1 unit long, now decide how short to make the strip so it doesn't overlap with the landings
            if (pB != null) {
                var lowerPlatform_ = getLowerPlatform(pA, pN);

                Vector3 posA = pB->position; // pointing towards A from B
                Vector3 posB = pA->position; // pointing towards B from A

                float factorA = 0.5f;
                float factorB = 0.5f;

                Vector3 diffToA = (pA->position - posA);
                diffToA.y = 0;

                diffToA.Normalize();

                Vector3 diffToB = (posA - pA->position);
                diffToB.y = 0;

                diffToB.Normalize();

                if (lowerPlatform_ == pA) {
                    factorA = 0.9f;
                }

                if (lowerPlatform == pB) {
                    factorB = 0.9f;
                }

                posA = posA + diffToA * factorA;
                posB = posB + diffToB * factorB;

                strip.SetActive(true);
                strip.transform.position = posB;
                strip.transform.LookAt(posA);
                strip.transform.localScale = new Vector3(1.0f, 1.0f, Vector3.Distance(posB, posA));
            }

            // point the landing towards the lower platform
            var eulerAnglesFromLowerPlatform = Quaternion.LookRotation(lowerPlatform->position - pA->position).eulerAngles;
            var landingEulerAngles = landing.transform.eulerAngles;

            landingEulerAngles.y = eulerAnglesFromLowerPlatform.y;
            landing.transform.eulerAngles = landingEulerAngles;
        }
    }
}
