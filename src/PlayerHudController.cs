/*
 * Looks up the scene's ScreenUIHolder document on Awake and keeps its root visual element.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class PlayerHudController : MonoBehaviour
{
    public VisualElement rootVisualElement;

    private void Awake()
    {
        rootVisualElement = FindObjectOfType<ScreenUIHolder>().GetComponent<UIDocument>().rootVisualElement;
    }
}
