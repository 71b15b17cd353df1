using System;
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;

namespace ElreTix
{
    [Prefab("MediaEntityManagerUtility")]
    public class MediaEntityManagerUtility : Singleton<MediaEntityManagerUtility>
    {
        #region Events 
        public delegate void MediaEntitySwitchCallback(MediaEntity newEntity);
        /// <summary>
        /// Handlers start as empty delegates so the events can be raised without null checks.
        /// </summary>
        public static event MediaEntitySwitchCallback onTransitionBegin = delegate { };
        public static event MediaEntitySwitchCallback onTransitionSwitchMedia = delegate { };
        public static event MediaEntitySwitchCallback onTransitionSwitchComplete = delegate { };
        #endregion

        //Active MediaType ManagerType
        private List<MediaEntityManager> ActiveMediaManagers = new List<MediaEntityManager>();
        public MediaEntity ActiveMedia { get; private set; }
        public MediaEntityManager ActiveManager { get; private set; }

        public void Awake()
        {
            Initialise();
        }

        private void OnDisable()
        {
            // The events are static, so they are reset here to drop subscribers from objects that
            // may have been destroyed.
            ActiveMediaManagers.Clear();
            ActiveManager = null;
            ActiveMedia = null;
            onTransitionBegin = delegate { };
            onTransitionSwitchMedia = delegate { };
            onTransitionSwitchComplete = delegate { };
        }

        /// <summary>
        /// Gets all classes inheriting from MediaEntityManager that has a static InstantiateSingleton method and instantiates them
        /// </summary>
        private void Initialise()
        {
            Type[] Classes = GetSubClasses<MediaEntityManager>();
            foreach (var c in Classes)
            {
                // FlattenHierarchy lets a subclass that does not declare the method inherit a base
                // class's static InstantiateSingleton.
                var Method = c.GetMethod("InstantiateSingleton", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
                if (Method != null)
                {
                    MediaEntityManager manager = (MediaEntityManager)Method.Invoke(null, null);
                    if (manager == null) continue;
                    // A manager that fails Initialise is disabled and never registered, so it is
                    // never picked.
                    if (manager.Initialise(transform))
                    {
                        //If this device supports the media type add it to available types
                        if (manager.IsSupported())
                            ActiveMediaManagers.Add(manager);
                    }
                    else manager.DisableManager();
                }
            }
        }

        /// <summary>
        /// Gets Manager that corresponds to the entity
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public MediaEntityManager GetValidManager(MediaEntity entity)
        {
            // The first registered match wins, and order follows reflection type order.
            foreach (var manager in ActiveMediaManagers)
            {
                if (manager.CheckValidEntity(entity))
                    return manager;
            }

            return null;
        }

        /// <summary>
        /// Ease Into Media Transition
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="instant"></param>
        public void TransitionToMedia(MediaEntity entity, bool instant = false)
        {
            // Raised straight away, before any fade, even when no manager can show the entity.
            onTransitionBegin(entity);

            if (!instant)
            {
                // The swap runs at the midpoint of the dip while the screen is fully tinted, so
                // the change stays hidden.
                ScreenTint.Instance.Dip(0.3f, () =>
                {
                    SwitchActiveMedia(entity);
                }, () =>
                {
                    onTransitionSwitchComplete(entity);
                }, midDelay: 0.1f);
            }
            else { SwitchActiveMedia(entity); onTransitionSwitchComplete(entity); }
        }

        public void SwitchActiveMedia(MediaEntity entity)
        {
            var Manager = GetValidManager(entity);

            foreach (var m in ActiveMediaManagers)
            {
                // Every other manager is disabled, so only one renders at a time. With no match
                // all are disabled, and ActiveManager and ActiveMedia keep their old values.
                if (m == Manager)
                {
                    m.EnableManager(entity);
                    ActiveManager = Manager;
                    ActiveMedia = entity;
                }
                else m.DisableManager();
            }

            //Dispatch
            if (Manager != null)
                onTransitionSwitchMedia(entity);
        }

        /// <summary>
        /// Finds all local classes inhereting from T
        /// </summary>
        /// <typeparam name="T"> </typeparam>
        /// <returns></returns>
        public static Type[] GetSubClasses<T>()
        {
            var assembly = typeof(T).Assembly;
            // Only concrete subclasses in the same assembly as T are returned; types in other
            // assemblies are missed.
            return assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(T))).Where(t => !t.IsAbstract).ToArray();
        }
    }
}
