// Stand-in for Unity's uGUI (UnityEngine.UI, UnityEngine.EventSystems): components holding what the scripts set and read; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine
{
    /// <summary>What a Graphic hands its look to; nothing is drawn.</summary>
    public class CanvasRenderer : Component
    {
        public void SetAlpha(float alpha) { }
    }
}

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void OnEnable() { }
        protected virtual void OnDisable() { }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    /// <summary>The current one is the most recently enabled EventSystem still enabled.</summary>
    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> _systems = new List<EventSystem>();

        public static EventSystem current
        {
            get
            {
                _systems.RemoveAll(s => s == null || !s.isActiveAndEnabled);
                return _systems.Count > 0 ? _systems[_systems.Count - 1] : null;
            }
            set
            {
                _systems.Remove(value);
                if (value != null)
                    _systems.Add(value);
            }
        }

        /// <summary>Nothing is ever selected here.</summary>
        public GameObject currentSelectedGameObject => null;

        /// <summary>No pointer is ever over the UI here: input reaches the game as buttons.</summary>
        public bool IsPointerOverGameObject() => false;

        protected override void OnEnable() { _systems.Remove(this); _systems.Add(this); }
        protected override void OnDisable() => _systems.Remove(this);
    }

    public enum EventTriggerType
    {
        PointerDown = 2, PointerUp = 3, PointerClick = 4,
    }

    /// <summary>Calls the callback of each entry whose eventID matches the pointer event it receives.</summary>
    public class EventTrigger : MonoBehaviour
    {
        [Serializable] public class TriggerEvent : UnityEvent<BaseEventData> { }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        [SerializeField] List<Entry> _triggers = new List<Entry>();

        public List<Entry> triggers
        {
            get => _triggers ?? (_triggers = new List<Entry>());
            set => _triggers = value;
        }

        void Execute(EventTriggerType id, BaseEventData eventData)
        {
            foreach (var entry in triggers.ToArray())
                if (entry.eventID == id && entry.callback != null)
                    entry.callback.Invoke(eventData);
        }

        /// <summary>
        /// Only pointer down and up reach Execute in this stub, so an entry left at the default
        /// PointerClick is never called here, whereas Unity's EventTrigger also calls such entries
        /// on a click.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData eventData) => Execute(EventTriggerType.PointerDown, eventData);
        public virtual void OnPointerUp(PointerEventData eventData) => Execute(EventTriggerType.PointerUp, eventData);
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.EventSystems;

    public class VertexHelper
    {
        public void Clear() { }
    }

    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] Color _color = Color.white;

        public virtual Color color { get => _color; set => _color = value; }
        public RectTransform rectTransform => transform as RectTransform;

        public CanvasRenderer canvasRenderer
        {
            get
            {
                var cr = GetComponent<CanvasRenderer>();
                return cr != null ? cr : gameObject.AddComponent<CanvasRenderer>();
            }
        }

        public virtual void SetMaterialDirty() { }
        public virtual void SetVerticesDirty() { }
        protected virtual void OnPopulateMesh(VertexHelper vh) => vh.Clear();
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite _sprite;
        [SerializeField] float _fillAmount = 1f;

        public Sprite sprite { get => _sprite; set => _sprite = value; }
        public float fillAmount { get => _fillAmount; set => _fillAmount = Mathf.Clamp01(value); }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] string _text = "";

        /// <summary>Never null: null is stored as "".</summary>
        public virtual string text { get => _text; set => _text = value ?? ""; }
    }

    public class Selectable : UIBehaviour
    {
        [SerializeField] bool _interactable = true;

        public bool interactable { get => _interactable; set => _interactable = value; }

        /// <summary>interactable, and no enabled CanvasGroup above (up to one that ignores parent groups) turns interaction off.</summary>
        public virtual bool IsInteractable()
        {
            if (!_interactable)
                return false;
            for (var t = transform; t != null; t = t.parent)
                foreach (var group in t.GetComponents<CanvasGroup>())
                {
                    if (group.enabled && !group.interactable)
                        return false;
                    if (group.enabled && group.ignoreParentGroups)
                        return true;
                }
            return true;
        }
    }

    /// <summary>onClick is invoked by whoever taps the button (the host); nothing here presses it.</summary>
    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent _onClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get => _onClick; set => _onClick = value; }
    }

    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        [SerializeField] RectTransform _content;
        [SerializeField] float _vertical = 1f;

        public RectTransform content { get => _content; set => _content = value; }
        /// <summary>1 = top, 0 = bottom; kept as set (no layout is computed).</summary>
        public float verticalNormalizedPosition { get => _vertical; set => _vertical = value; }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Mask : UIBehaviour { }
}
