// Part of the stand-in for the Unity engine: Component, Behaviour, MonoBehaviour.
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_go;

        public GameObject gameObject => m_go;
        public Transform transform => m_go == null ? null : m_go.transform;

        public string tag { get => m_go.tag; set => m_go.tag = value; }

        internal override string GetName() => m_go != null ? m_go.name : base.GetName();
        internal override void SetName(string value)
        {
            if (m_go != null) m_go.name = value; else base.SetName(value);
        }

        public T GetComponent<T>() => m_go == null ? default(T) : m_go.GetComponent<T>();

        // Copies the engine state of a built-in component (used by Instantiate).
        internal virtual void CopyFrom(Component source) { }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;

        internal override void CopyFrom(Component source) { enabled = ((Behaviour)source).enabled; }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine) => Scheduler.Start(this, routine);

        public void StopAllCoroutines() => Scheduler.StopAll(this);
    }
}
