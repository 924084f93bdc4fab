// Part of the stand-in for the Unity engine: GameObject.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        readonly Transform m_transform;
        bool m_active = true;
        string m_tag = "Untagged";
        internal bool prefab;
        internal bool dontDestroyOnLoad;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            m_transform = new Transform();
            m_transform.m_go = this;
            components.Add(m_transform);
            Engine.AddObject(this);
        }

        public GameObject gameObject => this;
        public Transform transform => m_transform;

        /// <summary>
        /// Any string is accepted here; Unity throws when the tag is not defined in the project.
        /// </summary>
        public string tag { get => m_tag; set => m_tag = value; }

        public bool activeSelf => m_active;

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_transform; t != null; t = t.parent)
                    if (!t.gameObject.m_active) return false;
                return true;
            }
        }

        // A live object of the scene (not destroyed, not a prefab asset).
        internal bool inScene => !destroyed && !prefab;

        internal void SetActiveRaw(bool value) { m_active = value; }

        public void SetActive(bool value)
        {
            if (m_active == value) return;
            m_active = value;
            Engine.HierarchyChanged(this);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (!c.destroyed && c is T found) return found;
            return default(T);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        internal Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return m_transform;
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(c, true);
            return c;
        }

        internal void Attach(Component c, bool awake)
        {
            c.m_go = this;
            components.Add(c);
            if (c is MonoBehaviour mb && inScene) Engine.AddBehaviour(mb, awake);
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject go in Engine.objects)
                if (go.inScene && go.name == name && go.activeInHierarchy) return go;
            return null;
        }
    }
}
