// Stand-in for UnityEngine.Component and Behaviour: a part attached to a GameObject.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go == null ? null : go.transform; } }
        /// <summary>
        /// Without a GameObject the name is kept on the component itself, while in Unity every
        /// component belongs to a GameObject.
        /// </summary>
        public override string name { get { return go == null ? base.name : go.name; } set { if (go != null) go.name = value; else base.name = value; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }
        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public T[] GetComponents<T>() { return go.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return go.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }
        public void SendMessage(string methodName) { go.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { go.SendMessage(methodName, value); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { go.SendMessage(methodName, value, options); }
        public void SendMessage(string methodName, SendMessageOptions options) { go.SendMessage(methodName, options); }
    }

    // enabled = false calls OnDisable, true OnEnable (when the object is active), as Unity.
    public class Behaviour : Component
    {
        internal bool enabledRaw = true, awoken, onEnabled, started;
        public bool enabled
        {
            get { return enabledRaw; }
            set { if (enabledRaw == value) return; enabledRaw = value; Engine.Sync(this); }
        }
        public bool isActiveAndEnabled { get { return enabledRaw && go != null && !destroyed && go.activeInHierarchy && go.InScene; } }
    }
}
