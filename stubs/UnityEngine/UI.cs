// Stand-in for the Unity engine (shared/STANDIN.md), not Unity's code: the UI texts and buttons and the
// button's event. Nothing is drawn: the host program reads the texts and raises the presses.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> calls = new List<UnityAction>();

        public void AddListener(UnityAction call) => calls.Add(call);

        public void Invoke() => calls.ToList().ForEach(call => call());

        // The copy that Instantiate makes: each call goes to the copy of its target.
        internal UnityEvent Copy(Func<object, object> target)
        {
            var copy = new UnityEvent();
            foreach (var call in calls)
                copy.calls.Add((UnityAction)Delegate.CreateDelegate(typeof(UnityAction), target(call.Target), call.Method));
            return copy;
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Button : Behaviour
    {
        public bool interactable = true;
        public Events.UnityEvent onClick = new Events.UnityEvent();

        // A press reaches the handlers only while the button is shown and interactable.
        public void Press()
        {
            if (interactable && enabled && gameObject.activeInHierarchy) onClick.Invoke();
        }
    }
}
