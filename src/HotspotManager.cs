using System.Collections.Generic;
using UnityEngine;

namespace ElreTix
{
    /// <summary>
    /// While enabled, shows the mapped data of the media being switched to as pooled hotspots, and
    /// gives the shown ones back to their pools when a transition begins.
    /// </summary>
    public class HotspotManager : MonoBehaviour
    {
        /// <summary>
        /// The hotspots shown for the active media.
        /// </summary>
        public readonly List<Hotspot> Hotspots = new List<Hotspot>();

        private void OnEnable()
        {
            MediaEntityManagerUtility.onTransitionBegin += ClearHotspots;
            MediaEntityManagerUtility.onTransitionSwitchMedia += ShowHotspots;
        }

        private void OnDisable()
        {
            MediaEntityManagerUtility.onTransitionBegin -= ClearHotspots;
            MediaEntityManagerUtility.onTransitionSwitchMedia -= ShowHotspots;
        }

        /// <summary>
        /// Each cleared hotspot shrinks, then returns itself to its pool.
        /// </summary>
        private void ClearHotspots(MediaEntity newEntity)
        {
            foreach (var hotspot in Hotspots)
                hotspot.ClearData();

            Hotspots.Clear();
        }

        private void ShowHotspots(MediaEntity newEntity)
        {
            var pools = Singleton<ObjectPoolUtility<Hotspot>>.Instance;

            foreach (var mappedData in newEntity.MappedData)
            {
                if (mappedData is HotspotLinkData)
                {
                    var hotspot = (SimpleHotspot)pools.GetPooledObject<SimpleHotspot>();
                    hotspot.AssignData((HotspotLinkData)mappedData);
                    Hotspots.Add(hotspot);
                }

                if (mappedData is MessageData)
                {
                    var hotspot = (MessageHotspot)pools.GetPooledObject<MessageHotspot>();
                    hotspot.AssignData((MessageData)mappedData);
                    Hotspots.Add(hotspot);
                }
            }
        }
    }
}
