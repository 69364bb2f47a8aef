// Stand-in for Unity's UI and events: an image's colour, and events that a scene wires up.

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Color color { get; set; }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private event UnityAction _calls;

        public void AddListener(UnityAction call) => _calls += call;
        public void Invoke() => _calls?.Invoke();
    }
}
