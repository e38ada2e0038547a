// Stand-in for Unity 4.6's UI (UnityEngine.UI) and UnityEngine.Events: plain state and events;
// nothing is drawn.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    // Listeners added while a scene is built are the scene's own (persistent) ones: they run
    // first, and RemoveAllListeners removes only the others, as in Unity.
    public class UnityEventBase<TAction>
    {
        readonly List<TAction> persistent = new List<TAction>();
        readonly List<TAction> runtime = new List<TAction>();
        public void AddListener(TAction call) { (Engine.building ? persistent : runtime).Add(call); }
        public void RemoveListener(TAction call) { runtime.Remove(call); }
        public void RemoveAllListeners() { runtime.Clear(); }
        internal List<TAction> Calls() { List<TAction> all = new List<TAction>(persistent); all.AddRange(runtime); return all; }
    }

    public class UnityEvent : UnityEventBase<UnityAction>
    {
        public void Invoke() { foreach (UnityAction a in Calls()) a(); }
    }

    public class UnityEvent<T0> : UnityEventBase<UnityAction<T0>>
    {
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in Calls()) a(arg0); }
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class Image : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public UnityEvent onClick = new UnityEvent();
    }

    // A change of value invokes onValueChanged.
    public class Toggle : Selectable
    {
        bool on;
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
        public bool isOn
        {
            get { return on; }
            set { if (on == value) return; on = value; onValueChanged.Invoke(value); }
        }
    }

    public class Slider : Selectable
    {
        float current;
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();
        public float value
        {
            get { return current; }
            // No range is kept and any value is stored as given, unlike Unity's Slider, which
            // clamps it to minValue through maxValue (0 to 1 by default).
            set { if (current == value) return; current = value; onValueChanged.Invoke(value); }
        }
    }

    public class InputField : Selectable
    {
        public enum CharacterValidation { None, Alphanumeric }

        string current = "";
        public int characterLimit;
        public CharacterValidation characterValidation;
        public UnityEvent<string> onEndEdit = new UnityEvent<string>();

        // Keeps only what the limit and the validation let through.
        public string text
        {
            get { return current; }
            set
            {
                string kept = "";
                foreach (char c in value ?? "")
                    if (characterValidation == CharacterValidation.None || char.IsAsciiLetterOrDigit(c)) kept += c;
                current = characterLimit > 0 && kept.Length > characterLimit ? kept.Substring(0, characterLimit) : kept;
            }
        }
    }
}
