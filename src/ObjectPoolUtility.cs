using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using UnityEngine;

namespace ElreTix
{
    /// <summary>
    /// One singleton per pooled base type T, holding one pool per concrete subclass of T in T's
    /// assembly.
    /// </summary>
    public class ObjectPoolUtility<T> : Singleton<ObjectPoolUtility<T>> where T : IPooledObject
    {
        protected List<IPooledObject> PooledObjectTemplates = new List<IPooledObject>();
        protected Dictionary<Type, ObjectPool> ObjectPools = new Dictionary<Type, ObjectPool>();

        /// <summary>
        /// Templates are gathered before pools. Both are rebuilt from scratch, so calling this
        /// again discards existing pools and the objects stored in them.
        /// </summary>
        public void Initialise()
        {
            InitialiseTemplates();
            CreatePools();
        }

        /// <summary>
        /// For any additional work that needs to be done after CreatePools in the initialisation step
        /// </summary>
        protected virtual void OnPoolsCreated() { }

        protected virtual void OnTemplatesInitialised() { }

        private void CreatePools()
        {
            ObjectPools = new Dictionary<Type, ObjectPool>();
            // Abstract subclasses are skipped because they cannot be instantiated as components.
            Type[] subTypes = GetSubClasses<T>().Where(o => !o.IsAbstract).ToArray();

            for (int i = 0; i < subTypes.Length; i++)
            {
                //Create our object pool at runtime
                var objectPoolType = typeof(ObjectPool<>).MakeGenericType(new Type[] { subTypes[i] });

                // Similar to what we did for ObjectPool, we define the type for our delegate
                var objectPooledType = typeof(Func<>).MakeGenericType(new Type[] { subTypes[i] });

                // Looks on the runtime type first so a derived utility can declare its own static
                // CreatePooledObject. A base class's protected static is not found through the
                // derived type without FlattenHierarchy, hence the fallback.
                MethodInfo method = GetType().GetMethod("CreatePooledObject", BindingFlags.NonPublic | BindingFlags.Static);
                if (method == null) method = typeof(ObjectPoolUtility<T>).GetMethod("CreatePooledObject", BindingFlags.NonPublic | BindingFlags.Static);
                MethodInfo generic = method.MakeGenericMethod(subTypes[i]);

                // And then create the delegate itself
                Delegate delegateFunction = Delegate.CreateDelegate(objectPooledType, generic);

                // This matches the ObjectPool(Func<T>) constructor, so each pool creates elements
                // through CreatePooledObject for its own type.
                var poolObject = Activator.CreateInstance(objectPoolType, new object[] { delegateFunction });

                ObjectPools.Add(subTypes[i], (ObjectPool)poolObject);
            }
            OnPoolsCreated();
        }

        public T GetPooledObject<Y>() where Y : T
        {
            // Initialise our arrays at first use
            if (ObjectPools.Count == 0) Initialise();

            ObjectPool<Y> pool = GetCastPool<Y>();

            // The object being grabbed will have its ReturnToPool action subscribed to the pools Return method.

            return pool.Get();
        }
        private IPooledObject GetPooledObject(Type type)
        {
            var method = typeof(IPooledObject).GetMethod("GetPooledObject", BindingFlags.NonPublic | BindingFlags.Instance);
            MethodInfo generic = method.MakeGenericMethod();
            return (IPooledObject)generic.Invoke(this, null);
        }

        /// <summary>
        /// Returns default(Y) when no template of exactly type Y exists; the pool then logs and
        /// returns default as well.
        /// </summary>
        protected static Y CreatePooledObject<Y>() where Y : T
        {
            // if it exists in the instance template
            var template = Singleton<ObjectPoolUtility<T>>.Instance.GetObjectTemplate<Y>();
            if (template != null)
            {
                GameObject go = Instantiate(template.GetGameObject());

                // Clones are parented under the singleton's transform.
                go.transform.SetParent(Singleton<ObjectPoolUtility<T>>.Instance.transform);

                // Null if the cloned GameObject has no Y component.
                return go.GetComponent<Y>();
            }
            return default(Y);
        }

        // Helpers for the extended class type
        private ObjectPool<Y> GetCastPool<Y>() where Y : T
        {
            // Required to match the type key in the dictionary
            var type = typeof(Y);

            // Verify the dictionary contains an ObjectPool with our type key
            if (ObjectPools.ContainsKey(type))
            {
                return ObjectPools[type] as ObjectPool<Y>;
            }
            return null;
        }
        public static Type[] GetSubClasses<Y>()
        {
            var assembly = typeof(Y).Assembly;
            // IsSubclassOf excludes Y itself and only searches Y's own assembly.
            return assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(Y))).ToArray();
        }

        // Initialise the IPooledObjects on the instance by finding the fields that hold subclasses of the pooled type
        private void InitialiseTemplates()
        {
            PooledObjectTemplates = new List<IPooledObject>();
            // Fetch the public fields on this object that inherit from the pooled type
            PooledObjectTemplates = GetType().GetFields(BindingFlags.Public | BindingFlags.Instance).Where(o => o.GetValue(this) != null && o.GetValue(this).GetType().IsSubclassOf(typeof(T))).Select(o => (IPooledObject)o.GetValue(this)).ToList();

            // Get all subclasses in the same assembly of the pooled object and if they dont have a c# template field initialised, create it using the resources
            Type[] PooledTypes = GetSubClasses<T>().Where(o => !o.IsAbstract).ToArray();


            for (int i = 0; i < PooledTypes.Length; i++)
            {
                // Field templates take precedence. Otherwise the class name is used as a Resources
                // path, so a class Foo loads "Foo".
                if (PooledObjectTemplates.Find(o => o.GetType() == PooledTypes[i]) == null)
                {
                    string newObjectName = PooledTypes[i].Name;
                    var newPooledObject = (GameObject)Resources.Load(newObjectName);
                    if (newPooledObject != null)
                    {
                        // The first IPooledObject on the prefab is added, and its type is not
                        // compared with PooledTypes[i].
                        var getInterface = newPooledObject.GetComponent<IPooledObject>();
                        if (getInterface != null)
                            PooledObjectTemplates.Add(getInterface);
                    }
                }
            }
            OnTemplatesInitialised();
        }
        // Retrieve the matching IPooledObject type in templates
        public Y GetObjectTemplate<Y>() where Y : IPooledObject
        {
            // Make sure we look for objectTemplates
            if (PooledObjectTemplates.Count == 0)
                InitialiseTemplates();

            // Exact type match only, so a subclass of Y is not returned. No match yields null.
            return (Y)PooledObjectTemplates.Find(o => o.GetType() == typeof( Y));
        }
    }
}
