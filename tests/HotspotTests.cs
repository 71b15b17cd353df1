/*
 * Runs the example tour through the host's timed frames and checks its hotspots: where the first
 * media places them, how link hotspots transition, how a message panel resizes on hover, pool
 * reuse over repeated trips, and Space hiding and showing them. Each test opens the example scene
 * and lets time pass with Host.Run so that the show animations can finish. It then acts through
 * pointer events, key presses or Utility.TransitionToMedia. Finally it inspects the materials,
 * transforms and pools that the hotspots leave behind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace ElreTix.Tests
{
    public class HotspotTests : SceneTest
    {
        /// <summary>
        /// Reads the outer ring radius from the material of the child image named HotspotImage.
        /// These tests expect 0.75 on a shown link hotspot and 0 on a hidden one.
        /// </summary>
        private static float Ring(Hotspot hotspot)
        {
            return ExampleScene.Get<Image>(hotspot, "HotspotImage").material.GetFloat("_RingOuterRadius");
        }

        /// <summary>
        /// Reads the x scale of ActiveTransform. The tests expect 1 when a message hotspot is shown
        /// and 0 when it is hidden.
        /// </summary>
        private static float Scale(Hotspot hotspot)
        {
            return ExampleScene.Get<RectTransform>(hotspot, "ActiveTransform").localScale.x;
        }

        [Fact]
        public void TheFirstMediasHotspotsAreShownOnTheSphereFacingOut()
        {
            var scene = OpenExample();
            // The assertions below expect every show animation to have finished after 1.6 seconds.
            Host.Run(1.6f);

            var hotspots = scene.HotspotManager.Hotspots;
            Assert.Equal(new[] { typeof(SimpleHotspot), typeof(SimpleHotspot), typeof(MessageHotspot) }, hotspots.Select(h => h.GetType()));
            for (var i = 0; i < hotspots.Count; i++)
            {
                var position = hotspots[i].transform.position;
                // Hotspot i must sit where the entity manager maps entry i of MappedData, so the
                // two lists keep the same order.
                Assert.Equal(Singleton<SphericalImageEntityManager>.Instance.ConvertPosition(Utility.ActiveMedia.MappedData[i].PositionV2), position);
                Assert.Equal(8, position.magnitude, 3);
                // The rotated forward axis must match the direction from the centre, within three
                // decimals, so the hotspot faces outward.
                Assert.Equal(0, (hotspots[i].transform.localRotation * Vector3.forward - position.normalized).magnitude, 3);
            }
            Assert.Equal(new[] { 0.75f, 0.75f }, hotspots.Take(2).Select(Ring));
            Assert.Equal(1, Scale(hotspots[2]));
        }

        [Fact]
        public void ALinkHotspotTransitionsWhenItsFillCompletesOrWhenClicked()
        {
            var scene = OpenExample();
            Host.Run(1.6f);

            scene.Pointer(0).OnPointerEnter(new PointerEventData());
            // Two seconds of hover and then leaving must not transition, while 3.5 seconds further
            // down does. So the fill completes somewhere between 2 and 3.5 seconds.
            Host.Run(2);
            scene.Pointer(0).OnPointerExit(new PointerEventData());
            Host.Run(2);
            Assert.Equal("Hall", Utility.ActiveMedia.NiceName);

            scene.Pointer(1).OnPointerClick(new PointerEventData());
            // A click empties the hotspot list at once, before the one-second run that lands in
            // Lobby.
            Assert.Empty(scene.HotspotManager.Hotspots);
            Host.Run(1);
            Assert.Equal("Lobby", Utility.ActiveMedia.NiceName);

            Host.Run(1.6f);
            scene.Pointer(0).OnPointerEnter(new PointerEventData());
            Host.Run(3.5f);
            Assert.Equal("Hall", Utility.ActiveMedia.NiceName);
        }

        [Fact]
        public void AHoveredMessageHotspotGrowsItsPanelToItsTextAndShrinksWhenLeft()
        {
            var scene = OpenExample();
            Host.Run(1.1f);
            var message = scene.HotspotManager.Hotspots[2];
            var text = ExampleScene.Get<Text>(message, "MessageText");
            var icon = ExampleScene.Get<Image>(message, "IconImage");
            var panel = ExampleScene.Get<RectTransform>(message, "ContentTransform");

            scene.Pointer(2).OnPointerEnter(new PointerEventData());
            Host.Run(1);
            // In the stub one line of text is 20 high, so a height above 20 means at least two
            // lines. This keeps the open panel different from the 100 by 100 closed size.
            Assert.True(text.preferredHeight + 80 > 100);
            Assert.Equal(new Vector2(500, text.preferredHeight + 80), panel.sizeDelta);
            Assert.Equal((1f, 0f), (text.color.a, icon.color.a));

            scene.Pointer(2).OnPointerExit(new PointerEventData());
            Host.Run(1);
            Assert.Equal(new Vector2(100, 100), panel.sizeDelta);
            Assert.Equal((0f, 1f), (text.color.a, icon.color.a));
        }

        [Fact]
        public void ATourThatGoesBackAndForthReusesItsPooledHotspots()
        {
            OpenExample();
            Host.Run(1.6f);
            var hall = Utility.ActiveMedia;
            var pooled = new int[3];

            // Three round trips to the first linked media and back. Each pooled count must equal
            // the first, so pooled objects are reused rather than added on every visit.
            for (var round = 0; round < pooled.Length; round++)
            {
                Utility.TransitionToMedia(Linked(hall, 0));
                Host.Run(1.5f);
                Utility.TransitionToMedia(hall);
                Host.Run(1.5f);
                pooled[round] = Singleton<ObjectPoolUtility<Hotspot>>.Instance.GetComponentsInChildren<Hotspot>().Length;
            }

            Assert.Equal(new[] { pooled[0], pooled[0], pooled[0] }, pooled);
        }

        [Fact]
        public void SpaceHidesTheShownHotspotsAndShowsThemAgain()
        {
            var scene = OpenExample();
            Host.Run(1.6f);
            var hotspots = scene.HotspotManager.Hotspots;

            Host.PressKey(KeyCode.Space);
            Host.Run(1);
            // Hidden, both link rings read 0 and the message hotspot's scale reads 0.
            Assert.Equal(new[] { 0f, 0f, 0f }, new[] { Ring(hotspots[0]), Ring(hotspots[1]), Scale(hotspots[2]) });

            Host.PressKey(KeyCode.Space);
            Host.Run(1.6f);
            Assert.Equal(new[] { 0.75f, 0.75f, 1f }, new[] { Ring(hotspots[0]), Ring(hotspots[1]), Scale(hotspots[2]) });

            // Hidden again, each link hotspot is stored in its pool once.
            Host.PressKey(KeyCode.Space);
            Host.Run(1);
            // Reaches the private ObjectPools dictionary by name. After show, hide, show and hide,
            // a count of 2 matches the two SimpleHotspots of this media.
            var pools = ExampleScene.Get<Dictionary<Type, ObjectPool>>(Singleton<ObjectPoolUtility<Hotspot>>.Instance, "ObjectPools");
            Assert.Equal(2, ((ObjectPool<SimpleHotspot>)pools[typeof(SimpleHotspot)]).CountInactive);

            // In the garden, Space hides its one hotspot and leaves the pooled one hidden.
            Utility.TransitionToMedia(Linked(Utility.ActiveMedia, 0));
            Host.Run(1.6f);
            Host.PressKey(KeyCode.Space);
            Host.Run(1);
            // Covers every SimpleHotspot under the pool, active or not, so both the garden's
            // hotspot and the pooled one must read a ring of 0.
            Assert.All(Singleton<ObjectPoolUtility<Hotspot>>.Instance.GetComponentsInChildren<SimpleHotspot>(), hotspot => Assert.Equal(0, Ring(hotspot)));
        }
    }
}
