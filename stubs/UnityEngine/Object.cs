// Stand-in for UnityEngine.Object: name, destroy (deferred), instantiate, null-equality of destroyed objects.
using System;

namespace UnityEngine
{
    public class Object
    {
        string nm;
        internal bool destroyed;
        public virtual string name { get { return nm; } set { nm = value; } }
        internal object CloneRaw() { return MemberwiseClone(); }

        public static bool operator ==(Object a, Object b)
        {
            bool an = ReferenceEquals(a, null) || a.destroyed, bn = ReferenceEquals(b, null) || b.destroyed;
            // Two distinct destroyed objects are equal here; Unity compares their instance IDs and
            // gives false.
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
        public override bool Equals(object o) { return ReferenceEquals(this, o) || o == null && destroyed; }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        // Destroyed at the end of the frame (after delay seconds); GameObjects take their children and components along.
        public static void Destroy(Object obj) { Engine.Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { Engine.Destroy(obj, t); }
        public static void DestroyImmediate(Object obj) { if (!(obj is GameObject g && g.template)) Engine.Kill(obj); }
        /// <summary>
        /// allowDestroyingAssets is ignored: the object is killed even when it is false, unlike
        /// Unity.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { Engine.Kill(obj); }
        // Keeps the object's root GameObject across scene loads.
        public static void DontDestroyOnLoad(Object target)
        {
            var g = target as GameObject ?? (target as Component)?.go;
            // A child marks its root here; Unity warns and skips objects that are not roots.
            if (g != null) g.transform.root.gameObject.ddol = true;
        }

        public static T Instantiate<T>(T original) where T : Object { return Engine.Instantiate(original, null, false); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return Engine.Instantiate(original, parent, false); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return Engine.Instantiate(original, null, false, true, position, rotation);
        }
    }
}
