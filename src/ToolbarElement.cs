/*
 * Adds children that can be selected and marks one of them at a time with the USS class
 * "selected".
 */
using System.Collections.Generic;
using UnityEngine.UIElements;

namespace VisualElements
{
    public class ToolbarElement : VisualElement
    {
        private readonly List<VisualElement> selectable = new List<VisualElement>();

        public void AddSelectableElementToArray(VisualElement element)
        {
            Add(element);
            selectable.Add(element);
        }

        /// <summary>
        /// Selection is by position in the order elements were added; an index outside that range
        /// clears the class from all of them.
        /// </summary>
        public void SelectByIndex(int index)
        {
            for (int i = 0; i < selectable.Count; ++i)
            {
                if (i == index)
                    selectable[i].AddToClassList("selected");
                else
                    selectable[i].RemoveFromClassList("selected");
            }
        }
    }
}
