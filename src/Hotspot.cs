/*
 * Base class for pooled scene markers that wire themselves to the InputModule components beneath
 * them and sit on their parent media entity. Initialise caches the child modules. SetActive later
 * subscribes or unsubscribes the hover handlers on each of those modules and toggles them.
 * RePosition places the object through the manager of the data's parent entity. IEEasedAnimation
 * steps a shared alpha toward 0 or 1 each frame and feeds eased values to a set of commands.
 * ResetRoutine keeps at most one coroutine per caller-held field.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ElreTix
{
    public abstract class Hotspot : MonoBehaviour, IPooledObject<Hotspot>
    {
        public delegate void HotspotEventCallback(Hotspot hotspot);

        protected InputModule[] childInputModules;
        protected MappedData RawData;

        protected virtual bool IsActive { get; set; }
        protected virtual bool IsHovered { get; set; }

        protected virtual void Initialise()
        {
            // The array is filled once, so modules added under this object afterwards are never
            // wired up by SetActive.
            childInputModules = GetComponentsInChildren<InputModule>();
        }

        protected virtual void OnInputBegin()
        {
            IsHovered = true;
        }

        protected virtual void OnInputEnd()
        {
            IsHovered = false;
        }

        protected virtual void OnInputForce() {}

        public virtual void SetActive(bool active)
        {
            // Stays null until Initialise has run; in that case SetActive only updates the hover
            // and active flags.
            if (childInputModules != null)
                foreach (var inputModule in childInputModules)
                {
                    if (active)
                    {
                        // Each call adds or removes one subscription per handler, so activation
                        // and deactivation calls need to alternate to keep exactly one handler
                        // attached.
                        inputModule.OnInputBegin += OnInputBegin;
                        inputModule.OnInputEnd += OnInputEnd;
                        inputModule.OnInputForce += OnInputForce;
                    }
                    else
                    {
                        inputModule.OnInputBegin -= OnInputBegin;
                        inputModule.OnInputEnd -= OnInputEnd;
                        inputModule.OnInputForce -= OnInputForce;
                    }

                    inputModule.SetActive(active);
                }

            // Once unsubscribed, no OnInputEnd can arrive, so hover is cleared here instead.
            if (!active)
                IsHovered = false;

            IsActive = active;
        }

        protected void RePosition(Vector2 position)
        {
            if (RawData != null)
            {
                var entityManager = Singleton<MediaEntityManagerUtility>.Instance.GetValidManager(RawData.ParentEntity);
                
                // With no manager for the parent entity the transform is left where it was.
                if (entityManager == null)
                    return;
                
                var finalPos = entityManager.ConvertPosition(position);

                transform.position = finalPos;
                // LookAt points the forward axis at the world origin, and the 180 degree turn
                // about Y then points it directly away from the origin.
                transform.LookAt(Vector3.zero);
                transform.Rotate(new Vector3(0, 180, 0));
            }
        }

        #region IPooledObject<Hotspot> implementation

        /// <summary>
        /// Caches the child modules, so it must run before any SetActive call for input wiring to
        /// happen.
        /// </summary>
        public void OnInstantiated()
        {
            Initialise();
        }

        public virtual void OnGet()
        {
        }

        /// <inheritdoc />
        public GameObject GetGameObject()
        {
            return this.gameObject;
        }

        /// <inheritdoc />
        public Action<Hotspot> ReturnToPool { get; set; }

        /// <inheritdoc />
        public virtual void ClearData()
        {
            // Dropping the data also stops the Space-key toggle in Update, because that check
            // needs RawData.
            RawData = null;
            SetActive(false);
        }
        #endregion

        /// <summary>
        /// Iterator methods cannot take ref parameters, so the alpha is wrapped in this object to
        /// let the coroutine and its caller share one value across frames.
        /// </summary>
        public class Ref<T>
        {
            public Ref(T value)
            {
                Value = value;
            }

            public T Value;
        }

        protected struct AnimatedCommand
        {
            public Action<float> ApplyAction;
            public Func<float, float> Easing;
        }

        protected IEnumerator IEEasedAnimation(bool forward, Ref<float> alphaRef, AnimatedCommand[] commands,
            float duration = 1, Action onComplete = null)
        {
            while (true)
            {
                // The step is scaled so a full sweep takes duration seconds. For example, with
                // duration 0.5 and a 0.02 second frame, alpha moves by 0.04, so a sweep from 0 to
                // 1 takes 25 frames. A duration of 0 gives an infinite step, which the clamp turns
                // into an immediate finish.
                alphaRef.Value += Time.deltaTime / duration * (forward ? 1 : -1);

                // Clamping sets exactly 1 or 0, which is what lets the equality test below end the
                // loop.
                if (alphaRef.Value > 1 && forward)
                    alphaRef.Value = 1;
                if (alphaRef.Value < 0 && !forward)
                    alphaRef.Value = 0;

                foreach (var animatedCommand in commands)
                {
                    // Every command receives its own eased value from the same linear alpha, so
                    // commands can follow different curves in step.
                    var easedAlpha = animatedCommand.Easing(alphaRef.Value);
                    animatedCommand.ApplyAction(easedAlpha);
                }

                if ((alphaRef.Value == 1 && forward) || (alphaRef.Value == 0 && !forward))
                {
                    // On the final frame the commands are applied first, then the callback runs
                    // and the loop ends without yielding again.
                    if (onComplete != null)
                        onComplete();

                    break;
                }

                yield return null;
            }
        }

        protected void ResetRoutine(ref IEnumerator routine, IEnumerator newRoutine)
        {
            // The old routine is stopped before the field is overwritten, otherwise it would keep
            // running with no reference left to stop it.
            StopCoroutineSafe(ref routine);

            routine = newRoutine;
            StartCoroutine(routine);
        }

        protected void StopCoroutineSafe(ref IEnumerator routine)
        {
            // Skips the stop when no routine has been started yet.
            if (routine != null)
                StopCoroutine(routine);
        }

        private void Update()
        {
            // Only a hotspot that holds data toggles, so the empty ones in the pools stay hidden.
            if (RawData != null && Input.GetKeyDown(KeyCode.Space))
            {
                SetActive(!IsActive);
            }
        }
    }
}
