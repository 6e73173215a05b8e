/*
 * Machine part that also implements IOwnParts, relying on its empty default PartUpdated.
 */
using UnityEngine;

public class ItemOptionSocket : MachinePart, IOwnParts
{
}
