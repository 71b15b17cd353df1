using System;
using UnityEngine;

namespace ElreTix
{
    /// <summary>
    /// Gives one live instance of T: the one in the scene, else a copy of the Resources prefab that
    /// T's [Prefab] attribute names, else a new GameObject with T added.
    /// </summary>
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                // A destroyed instance equals null, so the cache is looked up again after it.
                if (instance == null)
                    instance = FindObjectOfType<T>();

                if (instance == null)
                {
                    var prefab = (PrefabAttribute)Attribute.GetCustomAttribute(typeof(T), typeof(PrefabAttribute), true);
                    var template = prefab == null ? null : Resources.Load<GameObject>(prefab.Name);
                    if (template != null)
                        instance = Instantiate(template).GetComponent<T>();
                }

                if (instance == null)
                    instance = new GameObject(typeof(T).Name).AddComponent<T>();

                return instance;
            }
        }
    }
}
