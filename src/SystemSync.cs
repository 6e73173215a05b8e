/*
 * Holds three syncers built over one world and runs them on each step in a fixed order: props,
 * then pipes, then other players. It also converts every PropBehaviour found in the scene into a
 * world prop. Per-type settings are copied from the scene components, and the scene object is then
 * destroyed.
 */
using UnityEngine;
using Object = UnityEngine.Object;

public class SystemSync
{
    public const float FADEOUT_DISTANCE = 100.0f;
    public const float FADEIN_DISTANCE = 90.0f;

    public PropSyncer propSyncer;
    public PipeSyncer pipeSyncer;
    public OtherPlayerSyncer otherPlayerSyncer;

    public SystemSync(World world)
    {
        propSyncer = new PropSyncer(world);
        pipeSyncer = new PipeSyncer(world);
        otherPlayerSyncer = new OtherPlayerSyncer(world);
    }

    public void sync(World world)
    {
        propSyncer.sync();
        pipeSyncer.sync();
        otherPlayerSyncer.sync();
    }

    public unsafe void movePropsFromSceneToSystem(World world)
    {
        PropBehaviour[] props = Object.FindObjectsOfType<PropBehaviour>();
        foreach (PropBehaviour item in props)
        {
            // Each scene prop gets a newly allocated world prop, which is filled in through the
            // pointer that world.get returns.
            Prop* prop = world.get(world.props.allocate());
            prop->prototypeId = item.PropPrototypeId;
            prop->position = item.transform.position;
            prop->eulerRotation = item.transform.eulerAngles;
            // Setup runs before the switch below, which reads the prop's nodes and data fields.
            PropLogic.setupProp(world, prop);

            switch (prop->prototypeId)
            {
                // All three door types stamp the door's needed item type onto every connection
                // point of every node.
                case PropPrototypeId.InputDoorA:
                case PropPrototypeId.InputDoorB:
                case PropPrototypeId.InputDoorC:
                {
                    InputDoorBehaviour doorBehaviour = item.GetComponent<InputDoorBehaviour>();
                    for (int nodeIndex = 0; nodeIndex < prop->nodeCount; ++nodeIndex)
                    {
                        Node* node = world.get(prop->getNode(nodeIndex));
                        for (int i = 0; i < node->connectionPointCount; ++i)
                            world.get(node->getConnectionPoint(i))->PointPrototype.staticItemType = doorBehaviour.neededType;
                    }
                    break;
                }
                case PropPrototypeId.SourceMulti:
                {
                    // Only node 0 is updated, and all of its connection points take the source's
                    // fluid type.
                    SourceMultiBehaviour multiBehaviour = item.GetComponent<SourceMultiBehaviour>();
                    Node* node = world.get(prop->getNode(0));
                    for (int i = 0; i < node->connectionPointCount; ++i)
                        world.get(node->getConnectionPoint(i))->PointPrototype.staticItemType = multiBehaviour.fluidType;
                    break;
                }
                case PropPrototypeId.PipeMaker:
                {
                    PipeMakerBehaviour pipeMaker = item.GetComponent<PipeMakerBehaviour>();
                    // The starting recipe and stock come from the scene component.
                    prop->data.itemMaker.recipeIndex = pipeMaker.initialRecipeIndex;
                    prop->data.itemMaker.storedCount = pipeMaker.initialAmount;
                    break;
                }
                case PropPrototypeId.CollectableItem:
                {
                    CollectableItemBehavior collectable = item.GetComponent<CollectableItemBehavior>();
                    // Item values are cast to byte to fit the prop data fields.
                    prop->data.collectable.givenItem = (byte) collectable.givenItem;
                    break;
                }
                case PropPrototypeId.JunkObject:
                {
                    JunkObjectBehavior junk = item.GetComponent<JunkObjectBehavior>();
                    prop->data.junk.givenItem = (byte) junk.givenItem;
                    prop->data.junk.neededItem = (byte) junk.neededItem;
                    prop->data.junk.meshIndex = junk.meshIndex;
                    break;
                }
            }

            // Prop types without a case keep only what setupProp produced. In every case the scene
            // object is destroyed once its values are copied.
            Object.Destroy(item.gameObject);
        }
    }
}
