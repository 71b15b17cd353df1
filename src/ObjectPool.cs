using System;
using System.Collections.Generic;
using UnityEngine;

namespace ElreTix
{
    /// <summary>
    /// Non-generic base so pools of different element types can share one dictionary keyed by Type.
    /// </summary>
    public abstract class ObjectPool
    {

    }

    /// <summary>
    /// An object pooler for storing reusable monobehaviour instances to improve performance by reducing Instantiations and GC 
    /// Could be applied to any monobehaviour but was written for use with AR anchors
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ObjectPool<T> : ObjectPool where T : IPooledObject
    {
        /// <summary> 
        /// used to retrieve a new instance of the type required if the pool stack is empty
        /// </summary>
        Func<T> GetTemplate;
        /// <summary> 
        /// Holds the returned objects in a stack
        /// </summary>
        readonly Stack<T> Stack = new Stack<T>();

        public ObjectPool()
        {
            Debug.Log("Object pool must be initialised with a Func<T>");
        }
        public ObjectPool( Func<T> getTemplate)
        {
            GetTemplate = getTemplate;
        }

        /// <summary>
        /// How many objects are in the pool regardless of whether they are in use or not.
        /// </summary>
        public int Count { get; private set; }

        /// <summary>
        /// The total amount of objects in the pool that don't have their reference for reuse
        /// </summary>
        public int CountActive { get { return Count - CountInactive; } }


        /// <summary>
        /// The total amount of objects in the pool that have their reference for reuse
        /// </summary>
        public int CountInactive { get { return Stack.Count; } }


        public T Get()
        {
            T element;
            // Count only grows when a new element is created; a popped element was already
            // counted, and Return never lowers Count.
            if (Stack.Count == 0)
            {
                element = GetTemplate();
                // A null from the template leaves Count unchanged and hands default(T) to the
                // caller.
                if (element == null)
                {
                    Debug.Log("Failed to create new IPooledObject from Template: " + typeof(T));
                    return default(T);
                }
                element.OnInstantiated();
                Count++;
            }
            else
            {
                element = Stack.Pop();
            }
            // OnGet runs for new and reused elements alike. Removing Return before adding it keeps
            // exactly one subscription however often the element is fetched.
            element.OnGet();
            ((IPooledObject<T>)element).ReturnToPool -= Return;
            ((IPooledObject<T>)element).ReturnToPool += Return;

            return element;
        }

        // Return an element to the pool
        public void Return(T element)
        {
            // An object already on the stack is stored there only once.
            if (Stack.Contains(element))
                return;

            Stack.Push(element);
        }
    }
}
