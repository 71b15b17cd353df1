/*
 * Checks tour JSON handling: loading a handwritten network through the example scene, refusing an
 * unknown $type, and round-tripping the example tour through Serialize and Deserialize. In the
 * JSON, $type picks the node or mapped-data class, and UID, TargetUID and ParentUID tie entries
 * together.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

namespace ElreTix.Tests
{
    public class TourTests : SceneTest
    {
        [Fact]
        public void LoadNetworkBuildsTheEntitiesLinksThemAndPicksTheFirst()
        {
            // Copies hall.png as porch.png and passes its absolute path, with forward slashes, as
            // MediaPath. The 8 by 4 size checked below shows that this copy was loaded.
            var image = Path.Combine(Folder, "porch.png");
            File.Copy(Path.Combine(ExampleFolder, "hall.png"), image);
            // Porch, UID 7, has a hotspot at index 0 that targets UID 9 and a message at index 1.
            // Cellar, UID 9, is a stereo video.
            var tour = WriteTour(@"{""Data"": [
                {""$type"": ""ElreTix.ImageMediaNodeData"", ""UID"": 7, ""NiceName"": ""Porch"", ""MediaPath"": """ + image.Replace('\\', '/') + @""", ""FileName"": ""porch.png"", ""MappedData"": [
                    {""$type"": ""ElreTix.HotspotLinkData"", ""ParentUID"": 7, ""PositionV2"": {""x"": 0.25, ""y"": 0.5}, ""TargetUID"": 9},
                    {""$type"": ""ElreTix.MessageData"", ""ParentUID"": 7, ""PositionV2"": {""x"": 0.5, ""y"": 0.5}, ""Message"": ""Mind the step.""}]},
                {""$type"": ""ElreTix.VideoMediaNodeData"", ""UID"": 9, ""NiceName"": ""Cellar"", ""FileName"": ""cellar.mp4"", ""ScopicMode"": ""Stereo""}]}");

            // The first entity is named by its UID string "7", with an empty load root.
            var scene = ExampleScene.Open(tour, "7", "");

            var porch = Assert.IsType<ImageEntity>(scene.Deserializer.FirstMediaEntity);
            Assert.Equal(new[] { 8, 4 }, new[] { porch.Image.width, porch.Image.height });
            var cellar = Assert.IsType<VideoEntity>(Linked(porch, 0));
            Assert.Equal(("Cellar", ScopicModes.Stereo), (cellar.NiceName, cellar.ScopicMode));
            Assert.Equal("Mind the step.", Assert.IsType<MessageData>(porch.MappedData[1]).Message);
            // Every mapped item must point back to porch as its ParentEntity.
            Assert.All(porch.MappedData, data => Assert.Same(porch, data.ParentEntity));
            // ExampleTour's handler of OnNetworkLoaded shows the first entity.
            Assert.Same(porch, Utility.ActiveMedia);
        }

        [Fact]
        public void ATourWithAnUnknownTypeIsRefused()
        {
            // PanoramaNodeData is not a known type. Any exception is accepted as long as its
            // message names the type, and no MediaEntityManagerUtility may be created.
            var tour = WriteTour(@"{""Data"": [{""$type"": ""ElreTix.PanoramaNodeData"", ""UID"": 1, ""NiceName"": ""Hall""}]}");

            var refusal = Assert.ThrowsAny<Exception>(() => ExampleScene.Open(tour, "Hall", ""));

            Assert.Contains("ElreTix.PanoramaNodeData", refusal.Message);
            Assert.Null(UnityEngine.Object.FindObjectOfType<MediaEntityManagerUtility>());
        }

        [Fact]
        public void SerializeGivesJsonThatDeserializesToTheSameTour()
        {
            // Parses the example tour, serializes it, parses that output and serializes again.
            // Matching strings show the round trip keeps everything Serialize writes, including
            // $type names and enums written by name.
            var tour = (VirtualTour)TourDeserializer.Deserialize(typeof(VirtualTour), File.ReadAllText(Path.Combine(ExampleFolder, "tour.json")));

            var json = TourDeserializer.Serialize(typeof(VirtualTour), tour);
            var again = (VirtualTour)TourDeserializer.Deserialize(typeof(VirtualTour), json);

            Assert.Equal(json, TourDeserializer.Serialize(typeof(VirtualTour), again));
            Assert.Contains(@"""$type"":""ElreTix.VideoMediaNodeData""", json);
            Assert.Contains(@"""ScopicMode"":""Stereo""", json);
            // In the first node, mapped item 1 sits at (0.75, 0.5) and item 2 is a MessageData.
            Assert.Equal(new Vector2(0.75f, 0.5f), again.Data[0].MappedData[1].PositionV2);
            Assert.IsType<MessageData>(again.Data[0].MappedData[2]);
        }
    }
}
