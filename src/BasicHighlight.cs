/*
 * Implements IGetHighlighted by toggling a separate highlight object and returning the noun and
 * verb list set in the inspector.
 */
using UnityEngine;

public class BasicHighlight : MonoBehaviour, IGetHighlighted
{
    public string noun = "Default Object";
    public string[] allowedVerbs;
    public GameObject highlightObject;
    /// <summary>
    /// highlightObject must be assigned, since the highlight is only its active flag.
    /// </summary>
    public void HighlightOn()
    {
        highlightObject.SetActive(true);
       
    }

    public void HighlightOff()
    {

        highlightObject.SetActive(false);
    }

    public GameObject GetGameObject()
    {
        return gameObject;
    }

    public string GetNoun()
    {
        return noun;
    }

    public string[] GetVerbs()
    {
        return allowedVerbs;
    }
}
