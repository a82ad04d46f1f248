// Stand-in for Unity UI (UnityEngine.Events, UnityEngine.UI) and TextMeshPro (TMPro): plain components holding their state, events that call their listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    [Serializable]
    public class UnityEvent
    {
        private readonly List<Action> _listeners = new();

        public void AddListener(Action call) => _listeners.Add(call);

        public void Invoke()
        {
            foreach (var listener in _listeners.ToArray())
                listener?.Invoke();
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public float fillAmount { get; set; } = 1f;
        public Color color { get; set; } = Color.white;
    }

    public class Button : Behaviour
    {
        private ButtonClickedEvent _onClick = new();

        public ButtonClickedEvent onClick
        {
            get => _onClick;
            // A null value is swapped for a new empty event here, while Unity's Button stores
            // whatever is assigned, null included.
            set => _onClick = value ?? new ButtonClickedEvent();
        }

        [Serializable]
        public class ButtonClickedEvent : Events.UnityEvent
        {
        }
    }

    public class CanvasScaler : Behaviour
    {
        public ScaleMode uiScaleMode { get; set; }
        public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);

        /// <summary>
        /// Unity also has ConstantPixelSize, which is its default, and ConstantPhysicalSize.
        /// </summary>
        public enum ScaleMode { ScaleWithScreenSize }
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.Behaviour
    {
        public string text { get; set; }
        public UnityEngine.Color color { get; set; } = UnityEngine.Color.white;

        public void SetText(string text) => this.text = text;
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
