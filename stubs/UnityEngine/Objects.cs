// Stands in for the game engine's objects (shared/engine.md, part Objects): game objects and their
// components, the transform hierarchy, Instantiate and Destroy.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        public string name = "";
        [NonSerialized] internal bool destroyed;

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public static bool operator ==(Object a, Object b) { return IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return ReferenceEquals(this, o); }
        public override int GetHashCode() { return base.GetHashCode(); }

        public static Object Instantiate(Object original) { return Engine.Clone(original); }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            Object copy = Engine.Clone(original);
            Transform t = copy is GameObject ? ((GameObject)copy).transform : ((Component)copy).transform;
            t.position = position;
            t.rotation = rotation;
            return copy;
        }

        public static void Destroy(Object obj) { if (obj) Engine.destroyQueue.Add(obj); }

        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject go in Engine.scene.ToArray())
                if (go.active && !go.destroyed)
                    foreach (Component c in go.components)
                        if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }
    }

    public enum PrimitiveType { Cube }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        public bool active = true;
        internal List<Component> components = new List<Component>();
        internal bool isAsset;
        public Transform transform { get; private set; }
        public GameObject gameObject { get { return this; } }

        public GameObject(string name)
        {
            this.name = name;
            isAsset = Engine.buildingAsset;
            transform = new Transform();
            Attach(transform);
            if (!isAsset) Engine.scene.Add(this);
        }

        internal void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
        }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (c is MonoBehaviour && active && !isAsset && !Engine.loading) Engine.Awake((MonoBehaviour)c);
            return c;
        }

        public Component AddComponent(string typeName) { return AddComponent(Engine.FindType(typeName)); }
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }

        public Component GetComponent(string typeName) { return GetComponent(Engine.FindType(typeName)); }
        public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

        /// <summary>
        /// Components on inactive children are collected too, while Unity's GetComponentsInChildren
        /// without arguments skips components on inactive objects.
        /// </summary>
        public T[] GetComponentsInChildren<T>() where T : Component
        {
            List<T> found = new List<T>();
            Collect(transform, found);
            return found.ToArray();
        }

        static void Collect<T>(Transform t, List<T> found) where T : Component
        {
            foreach (Component c in t.gameObject.components)
                if (c is T && !c.destroyed) found.Add((T)c);
            foreach (Transform child in t.children) Collect(child, found);
        }

        public void SetActiveRecursively(bool state)
        {
            active = state;
            foreach (Transform child in transform.children) child.gameObject.SetActiveRecursively(state);
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!active || destroyed) return;
            bool received = false;
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour && !c.destroyed) received |= Engine.Call(c, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver! (" + name + ")");
        }

        /// <summary>
        /// Only an exact name match on an active object counts here; Unity's Find also accepts a
        /// hierarchy path with names joined by slashes.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject go in Engine.scene)
                if (go.active && !go.destroyed && go.name == name) return go;
            return null;
        }

        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws for an
        /// undefined tag.
        /// </summary>
        public static GameObject FindWithTag(string tag)
        {
            foreach (GameObject go in Engine.scene)
                if (go.active && !go.destroyed && go.tag == tag) return go;
            return null;
        }

        /// <summary>
        /// The type argument is ignored, and the object is always named Cube and holds only a
        /// BoxCollider and a Renderer; Unity builds the requested primitive and also gives it a
        /// MeshFilter, with a MeshRenderer as its renderer.
        /// </summary>
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            GameObject go = new GameObject("Cube");
            go.AddComponent(typeof(BoxCollider));
            go.AddComponent(typeof(Renderer));
            return go;
        }

        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject owner;
        public GameObject gameObject { get { return owner; } internal set { owner = value; } }
        public Transform transform { get { return owner.transform; } }
        public new string name { get { return owner.name; } set { owner.name = value; } }
        public Rigidbody rigidbody { get { return owner.rigidbody; } }
        public Renderer renderer { get { return owner.renderer; } }
        public Camera camera { get { return owner.camera; } }
        public Collider collider { get { return owner.collider; } }
        public AudioSource audio { get { return owner.audio; } }
        public ParticleEmitter particleEmitter { get { return owner.particleEmitter; } }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, started;
        [NonSerialized] internal List<KeyValuePair<string, float>> invokes = new List<KeyValuePair<string, float>>();

        public void Invoke(string methodName, float time)
        {
            invokes.Add(new KeyValuePair<string, float>(methodName, Time.time + time));
        }

        public void CancelInvoke(string methodName)
        {
            invokes.RemoveAll(i => i.Key == methodName);
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;

        public Transform parent
        {
            get { return parentT; }
            set
            {
                Vector3 p = position;
                Quaternion r = rotation;
                if (parentT != null) parentT.children.Remove(this);
                parentT = value;
                if (value != null) value.children.Add(this);
                position = p;
                rotation = r;
            }
        }

        public Transform root { get { return parentT == null ? this : parentT.root; } }

        public Vector3 position
        {
            get { return parentT == null ? localPosition : parentT.TransformPoint(localPosition); }
            set { localPosition = parentT == null ? value : parentT.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentT == null ? localRotation : parentT.rotation * localRotation; }
            set { localRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }

        public Vector3 TransformPoint(Vector3 p) { return position + rotation * p; }
        public Vector3 InverseTransformPoint(Vector3 p) { return Quaternion.Inverse(rotation) * (p - position); }
        public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
        public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }

        public void LookAt(Vector3 point)
        {
            if ((point - position).sqrMagnitude > 1e-8f) rotation = Quaternion.LookRotation(point - position);
        }

        public void LookAt(Transform target) { LookAt(target.position); }
        public void Rotate(Vector3 eulers) { localRotation = localRotation * Quaternion.Euler(eulers); }
        public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }
        public void Translate(float x, float y, float z) { position = position + rotation * new Vector3(x, y, z); }
        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
    }
}
