/*
 * Keeps one scene object per player slot in step with the world's player table. Each sync destroys
 * the object of an empty or local slot, spawns one from the OtherPlayer resource under the live
 * list when a remote slot has none, and copies that player's position and rotation onto it.
 */
using UnityEngine;

// Shows every other player where their PlayerData says.
public class OtherPlayerSyncer
{
    readonly World world;
    readonly GameObject[] others = new GameObject[PlayerSlots.COUNT];

    public OtherPlayerSyncer(World world)
    {
        this.world = world;
    }

    public void sync()
    {
        for (int i = 0; i < others.Length; ++i)
        {
            PlayerData data = world.data.players.get(i);
            if (data.id == default(NetUid) || data.id == SystemHolder.instance.playerId)
            {
                if (others[i])
                    Object.Destroy(others[i]);
                others[i] = null;
                continue;
            }
            if (!others[i])
                others[i] = Object.Instantiate(Resources.Load<GameObject>("OtherPlayer"), SystemHolder.instance.liveListObject.transform);
            others[i].transform.position = data.position;
            others[i].transform.eulerAngles = data.rotation;
        }
    }
}
