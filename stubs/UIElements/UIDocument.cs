// Stand-in for Unity's UIDocument and VisualTreeAsset: the tree is cloned from the UXML text on first access.
using System.Xml.Linq;

namespace UnityEngine.UIElements
{
    public class VisualTreeAsset : Object
    {
        string text;

        public static VisualTreeAsset FromFile(string path) => new VisualTreeAsset { text = System.IO.File.ReadAllText(path) };

        internal void CloneTree(VisualElement target)
        {
            foreach (var e in XDocument.Parse(text).Root.Elements()) target.Add(build(e));
        }

        static VisualElement build(XElement e)
        {
            // Any element name other than Label becomes a plain VisualElement, with only its name,
            // class and text attributes read, whereas Unity builds Button, TextField and the other
            // controls as their own types.
            VisualElement ve = e.Name.LocalName == "Label" ? new Label { text = (string)e.Attribute("text") } : new VisualElement();
            ve.name = (string)e.Attribute("name");
            foreach (var c in ((string)e.Attribute("class") ?? "").Split(' ', System.StringSplitOptions.RemoveEmptyEntries)) ve.AddToClassList(c);
            foreach (var child in e.Elements()) ve.Add(build(child));
            return ve;
        }
    }

    public class UIDocument : MonoBehaviour
    {
        public VisualTreeAsset visualTreeAsset;
        VisualElement root;

        public VisualElement rootVisualElement
        {
            get
            {
                if (root == null)
                {
                    root = new VisualElement();
                    visualTreeAsset?.CloneTree(root);
                }
                return root;
            }
        }
    }
}
