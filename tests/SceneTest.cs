/*
 * Base for scene tests: the constructor resets host state, registers the example's prefabs and
 * redirects console output into a buffer, and Dispose restores the console and deletes the test's
 * own temporary folder. Parallel runs are disabled because Console.Out is process-wide and
 * Host.Reset is a static call.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ElreTix.Tests
{
    /// <summary>
    /// Each test starts from an empty world with the example's prefabs registered, and opens the
    /// scene as the example does. What the program logs is kept for the test to read.
    /// </summary>
    public abstract class SceneTest : IDisposable
    {
        protected static readonly string ExampleFolder = Path.Combine(AppContext.BaseDirectory, "example");
        protected readonly string Folder = Directory.CreateTempSubdirectory("elretix").FullName;
        private readonly StringWriter log = new StringWriter();
        /// <summary>
        /// Field initializers run before the constructor body, so this holds the real console
        /// writer and Dispose can restore it.
        /// </summary>
        private readonly TextWriter console = Console.Out;

        protected SceneTest()
        {
            Host.Reset();
            ExampleScene.RegisterPrefabs();
            Console.SetOut(log);
        }

        public void Dispose()
        {
            Console.SetOut(console);
            // The recursive delete also removes any tour files a test wrote.
            Directory.Delete(Folder, true);
        }

        protected string Log
        {
            get { return log.ToString(); }
        }

        protected static MediaEntityManagerUtility Utility
        {
            get { return Singleton<MediaEntityManagerUtility>.Instance; }
        }

        protected static ExampleScene OpenExample(string firstEntity = "Hall")
        {
            return ExampleScene.Open(Path.Combine(ExampleFolder, "tour.json"), firstEntity, ExampleFolder);
        }

        protected string WriteTour(string json)
        {
            var path = Path.Combine(Folder, "tour.json");
            File.WriteAllText(path, json);
            return path;
        }

        protected static MediaEntity Linked(MediaEntity entity, int link)
        {
            // The cast throws if the mapped data at that index is not a HotspotLinkData.
            return ((HotspotLinkData)entity.MappedData[link]).TargetEntity;
        }
    }
}
