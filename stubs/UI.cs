// Stand-in for Unity's UI and TextMeshPro packages: the state of buttons, images, sliders and texts,
// which the host prints and clicks.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public void Invoke()
        {
            foreach (UnityAction listener in listeners.ToArray())
            {
                listener();
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Button : Behaviour
    {
        public bool interactable = true;

        public UnityEvent onClick { get; } = new UnityEvent();
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Slider : Behaviour
    {
        /// <summary>
        /// A plain field that is never clamped, unlike Unity's Slider, which keeps value within its
        /// minimum and maximum.
        /// </summary>
        public float value;
    }
}

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.Behaviour
    {
        public string text = string.Empty;
        public UnityEngine.Color color = UnityEngine.Color.white;
    }
}
