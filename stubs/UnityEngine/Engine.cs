// Stand-in for part of the Unity engine, written for this project so its scripts run on Mono:
// the hooks through which the player and the tests run frames and feed clicks, keys and pointer events.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static partial class Engine
    {
        /// <summary>Above zero: AUTO-CREATE mode (Find, FindGameObjectWithTag and GetComponent create what is
        /// missing). Raised while an Awake runs; the player raises it while it builds the scene.</summary>
        public static int AutoCreate { get; set; }
        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }
        /// <summary>Input.mousePosition, and the point a Physics.Raycast hit reports.</summary>
        public static Vector3 MousePosition { get; set; }
        /// <summary>The object under the pointer: what Physics.Raycast hits.</summary>
        public static GameObject PointerTarget { get; set; }
        /// <summary>The texture last given to Cursor.SetCursor.</summary>
        public static Texture2D CursorTexture { get; internal set; }

        /// <summary>One frame: Time, Start, Update, coroutines, Invokes, end-of-frame coroutines, Destroy,
        /// then the per-frame input is cleared.</summary>
        public static void Frame() => RunFrame();

        /// <summary>Destroys every object at once and clears coroutines, invokes, input, time, the quit flag,
        /// the pointer target, the copy buffer and AutoCreate; PlayerPrefs are read again from PLAYER_DATA.</summary>
        public static void Reset()
        {
            ResetLoop();
            Input.Clear();
            MousePosition = default;
            PointerTarget = null;
            QuitRequested = false;
            CursorTexture = null;
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
            AutoCreate = 0;
            lastPointer = default;
            PlayerPrefs.Unload();
            GUIUtility.systemCopyBuffer = "";
        }

        /// <summary>Clicks the object: null when delivered, else why not ("not found", "inactive",
        /// "not interactable", "no Button"). Goes to every IPointerClickHandler on it (a Button's onClick).</summary>
        public static string Click(GameObject target)
        {
            var why = Refuse(target, typeof(IPointerClickHandler), "no Button");
            if (why != null) return why;
            Pointer(target, "click", MousePosition);
            return null;
        }

        /// <summary>Sets a Toggle's isOn, with the same checks as Click.</summary>
        public static string SetToggle(GameObject target, bool on)
        {
            var why = Refuse(target, typeof(Toggle), "no Toggle");
            if (why != null) return why;
            ((Toggle)target.Get(typeof(Toggle))).isOn = on;
            return null;
        }

        static string Refuse(GameObject target, Type needed, string missing)
        {
            if (target == null) return "not found";
            if (!target.activeInHierarchy) return "inactive";
            var c = target.Get(needed);
            if (c == null) return missing;
            var sel = c as Selectable ?? (Selectable)target.Get(typeof(Selectable));
            return sel != null && !(sel.interactable && sel.enabled) ? "not interactable" : null;
        }

        /// <summary>Keys held and pressed down in the next frame.</summary>
        public static void Press(params KeyCode[] keys)
        {
            foreach (var k in keys) { Input.held.Add(k); Input.down.Add(k); }
        }
        /// <summary>Mouse button pressed down (and held) in the next frame.</summary>
        public static void MouseDown(int button) => Input.mouse.Add(button);
        /// <summary>Input.GetAxis("Mouse ScrollWheel") in the next frame.</summary>
        public static void Scroll(float delta) => Input.scroll += delta;

        static Vector2 lastPointer;
        static readonly Dictionary<string, Action<object, PointerEventData>> pointerKinds = new Dictionary<string, Action<object, PointerEventData>>
        {
            { "enter", (c, d) => (c as IPointerEnterHandler)?.OnPointerEnter(d) },
            { "exit", (c, d) => (c as IPointerExitHandler)?.OnPointerExit(d) },
            { "down", (c, d) => (c as IPointerDownHandler)?.OnPointerDown(d) },
            { "up", (c, d) => (c as IPointerUpHandler)?.OnPointerUp(d) },
            { "click", (c, d) => (c as IPointerClickHandler)?.OnPointerClick(d) },
            { "drag", (c, d) => (c as IDragHandler)?.OnDrag(d) },
            { "enddrag", (c, d) => (c as IEndDragHandler)?.OnEndDrag(d) },
        };

        /// <summary>Sends a pointer event ("enter", "exit", "down", "up", "click", "drag", "enddrag")
        /// to every active, enabled component on the target that handles it.</summary>
        public static void Pointer(GameObject target, string kind, Vector2 position)
        {
            if (!pointerKinds.TryGetValue(kind, out var send)) throw new ArgumentException("unknown pointer event " + kind);
            var data = new PointerEventData(null) { position = position, delta = position - lastPointer, pointerEnter = target };
            lastPointer = position;
            if (target == null || !target.activeInHierarchy) return;
            foreach (var c in target.components.ToArray())
            {
                if (c.destroyed || (c is Behaviour b && !b.isActiveAndEnabled)) continue;
                try { send(c, data); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}
