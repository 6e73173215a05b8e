// Stand-in for Unity's UI Toolkit (UnityEngine.UIElements): a tree of named elements with class lists.
using System.Collections.Generic;

namespace UnityEngine.UIElements
{
    public struct StyleBackground
    {
        public Sprite sprite;
        public StyleBackground(Sprite v) { sprite = v; }
    }

    public interface IStyle
    {
        StyleBackground backgroundImage { get; set; }
    }

    class InlineStyle : IStyle
    {
        public StyleBackground backgroundImage { get; set; }
    }

    public class VisualElement
    {
        public string name;
        /// <summary>
        /// This stub's style has only backgroundImage, while Unity's IStyle has many more
        /// properties.
        /// </summary>
        public readonly IStyle style = new InlineStyle();
        readonly List<VisualElement> kids = new List<VisualElement>();
        readonly List<string> classes = new List<string>();
        VisualElement parent;

        public int childCount => kids.Count;
        public VisualElement this[int i] => kids[i];

        public void Add(VisualElement child)
        {
            child.parent?.Remove(child);
            kids.Add(child);
            child.parent = this;
        }

        /// <summary>
        /// A non-child is ignored here, while Unity throws an ArgumentException.
        /// </summary>
        public void Remove(VisualElement child)
        {
            if (kids.Remove(child)) child.parent = null;
        }

        public void Clear()
        {
            foreach (var k in kids) k.parent = null;
            kids.Clear();
        }

        public void AddToClassList(string c) { if (!classes.Contains(c)) classes.Add(c); }
        public void RemoveFromClassList(string c) => classes.Remove(c);
        public IEnumerable<string> GetClasses() => classes;

        // Depth-first over descendants; a null name matches the first element of type T.
        public T Q<T>(string name) where T : VisualElement
        {
            foreach (var k in kids)
            {
                if (k is T t && (name == null || k.name == name)) return t;
                var found = k.Q<T>(name);
                if (found != null) return found;
            }
            return null;
        }
    }

    public class Label : VisualElement
    {
        public string text;
    }
}
