// Stand-in for the Unity engine, which cannot run here: objects, components and the messages
// that the engine sends them. Only the members that src/ calls, doing the plain work.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        [NonSerialized] internal bool destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return o != null;
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && destroyed;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Clones the object with its children and components. Serialized component fields that
        /// point into the cloned tree point at the clones; assets stay shared.
        /// </summary>
        public static GameObject Instantiate(GameObject original)
        {
            var clones = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var clone = CloneTree(original, null, clones);

            foreach (var pair in clones)
                if (pair.Key is Component)
                    CopySerializedFields(pair.Key, pair.Value, clones);

            Host.Activate(clone);
            return clone;
        }

        /// <summary>
        /// Destruction happens at once here. Unity waits until after the current frame's update
        /// loop, so until then the object still reads as alive there.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj == null)
                return;

            if (obj is GameObject gameObject)
            {
                foreach (var child in gameObject.transform.children.ToArray())
                    Destroy(child.gameObject);

                Host.Deactivate(gameObject);
                foreach (var component in gameObject.components)
                    component.destroyed = true;

                gameObject.transform.SetParent(null);
                Host.SceneObjects.Remove(gameObject);
            }
            else if (obj is Component component)
            {
                // Nothing stops a Transform from being destroyed here, and removing it would shift
                // components[0]. Unity refuses to destroy a Transform and logs an error.
                if (component is Behaviour behaviour)
                    Host.Halt(behaviour);
                component.gameObject.components.Remove(component);
            }

            obj.destroyed = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return Host.ActiveComponents().OfType<T>().FirstOrDefault();
        }

        private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> clones)
        {
            // The clone keeps the source's name unchanged; Unity appends "(Clone)" to the name of
            // an instantiated object.
            var copy = new GameObject(source.name, source.transform.GetType());
            copy.active = source.activeSelf;
            clones[source] = copy;
            clones[source.transform] = copy.transform;

            foreach (var component in source.components.Skip(1))
                clones[component] = copy.Attach((Component)Activator.CreateInstance(component.GetType()));

            if (parent != null)
                copy.transform.SetParent(parent);

            foreach (var child in source.transform.children)
                CloneTree(child.gameObject, copy.transform, clones);

            return copy;
        }

        /// <summary>
        /// The engine's own state is copied whole; a script's, as the engine serializes it: public
        /// and [SerializeField] fields.
        /// </summary>
        private static void CopySerializedFields(Object source, Object copy, Dictionary<Object, Object> clones)
        {
            for (var type = source.GetType(); type != typeof(object); type = type.BaseType)
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsDefined(typeof(NonSerializedAttribute)) || !(type.Assembly == typeof(Object).Assembly || field.IsPublic || field.IsDefined(typeof(SerializeField))))
                        continue;

                    var value = field.GetValue(source);
                    if (value is Object reference && clones.TryGetValue(reference, out var clone))
                        value = clone;
                    field.SetValue(copy, value);
                }
        }
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool isAsset;
        [NonSerialized] internal bool active = true;

        /// <summary>
        /// A RectTransform among the types becomes the object's transform.
        /// </summary>
        public GameObject(string name = "GameObject", params Type[] components)
        {
            this.name = name;
            Attach(components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            Host.SceneObjects.Add(this);

            foreach (var type in components.Where(t => !typeof(Transform).IsAssignableFrom(t)))
                AddComponent(type);
        }

        public Transform transform
        {
            get { return (Transform)components[0]; }
        }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get { return active && !isAsset && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (active == value)
                return;

            var wasActive = activeInHierarchy;
            active = value;

            if (activeInHierarchy)
                Host.Activate(this);
            else if (wasActive)
                Host.Deactivate(this);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>()
        {
            // Inactive objects and disabled components in the tree are included here, as if
            // includeInactive were true. Unity's overload without arguments skips inactive
            // objects, so the pool counts taken in the tests rely on this stub.
            return transform.Tree().SelectMany(t => t.gameObject.components.OfType<T>()).ToArray();
        }

        internal Component Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        private Component AddComponent(Type type)
        {
            var component = Attach((Component)Activator.CreateInstance(type));

            if (component is Behaviour behaviour && activeInHierarchy)
                Host.Activate(behaviour);
            return component;
        }
    }

    public class Component : Object
    {
        [NonSerialized] public GameObject gameObject;

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return gameObject.GetComponentsInChildren<T>();
        }
    }

    /// <summary>
    /// Positions, rotations and scales are the object's own: the parent's are not composed in.
    /// </summary>
    public class Transform : Component
    {
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();

        public Vector3 position { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        [field: NonSerialized]
        public Transform parent { get; private set; }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        /// <summary>
        /// worldPositionStays is ignored here and only the child lists change. With true, Unity
        /// rewrites the local position, rotation and scale so that the world pose is kept.
        /// </summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (this.parent != null)
                this.parent.children.Remove(this);

            this.parent = parent;
            if (parent != null)
                parent.children.Add(this);
        }

        public void LookAt(Vector3 worldPosition)
        {
            localRotation = Quaternion.LookRotation(worldPosition - position, Vector3.up);
        }

        public void Rotate(Vector3 eulers)
        {
            localRotation *= Quaternion.Euler(eulers);
        }

        public Vector3 InverseTransformDirection(Vector3 direction)
        {
            return Quaternion.Inverse(localRotation) * direction;
        }

        internal IEnumerable<Transform> Tree()
        {
            return new[] { this }.Concat(children.SelectMany(c => c.Tree()));
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }
        public Vector2 anchorMin { get; set; }
        public Vector2 anchorMax { get; set; }
        public Vector2 pivot { get; set; }
        public Vector2 anchoredPosition { get; set; }
    }

    /// <summary>
    /// Receives the engine's messages; enabling and disabling send OnEnable and OnDisable while
    /// its object is active.
    /// </summary>
    public class Behaviour : Component
    {
        private bool isEnabled = true;
        [NonSerialized] internal bool awoken, started, enableSent;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value)
                    return;

                isEnabled = value;
                if (!awoken || !gameObject.activeInHierarchy)
                    return;

                if (value)
                    Host.Activate(this);
                else
                    Host.Disable(this);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public void StartCoroutine(IEnumerator routine)
        {
            Host.StartCoroutine(this, routine);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            Host.StopCoroutine(this, routine);
        }
    }
}
