using System;
using UnityEngine;

namespace ElreTix
{
    /// <summary>
    /// An object that ObjectPool hands out and takes back.
    /// </summary>
    public interface IPooledObject
    {
        /// <summary>
        /// Called once, when the pool creates the object.
        /// </summary>
        void OnInstantiated();

        /// <summary>
        /// Called each time the pool hands the object out.
        /// </summary>
        void OnGet();

        GameObject GetGameObject();

        void ClearData();
    }

    public interface IPooledObject<T> : IPooledObject
    {
        /// <summary>
        /// The pool subscribes its Return here; the object calls it to go back.
        /// </summary>
        Action<T> ReturnToPool { get; set; }
    }
}
