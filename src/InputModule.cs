using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace ElreTix
{
    /// <summary>
    /// Turns pointer enter, exit and click into input begin, end and force, while it is active.
    /// </summary>
    public class InputModule : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
    {
        public event Action OnInputBegin = delegate { };
        public event Action OnInputEnd = delegate { };
        public event Action OnInputForce = delegate { };

        private bool IsActive;

        public void SetActive(bool active)
        {
            IsActive = active;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (IsActive)
                OnInputBegin();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (IsActive)
                OnInputEnd();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive)
                OnInputForce();
        }
    }
}
