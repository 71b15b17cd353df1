/*
 * Drives the example tour scene through the test host and checks how media is shown. It covers
 * which spherical manager's renderer is on and which texture it holds, where images and videos are
 * loaded from, and the order of transition events against the screen tint. It also checks the
 * opening fade, mouse look and the eye value passed to shaders. Most tests open the example scene,
 * advance time with Host.Step or Host.Run, and then read state back through Utility.ActiveMedia,
 * the singleton managers and Log.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

namespace ElreTix.Tests
{
    public class SceneTests : SceneTest
    {
        /// <summary>
        /// Finds the scene's instance of manager type T through Singleton and returns the Renderer
        /// on the same GameObject. Tests use it to see whether that manager is switched on and
        /// which texture its material carries.
        /// </summary>
        private static Renderer ManagerRenderer<T>() where T : MonoBehaviour
        {
            return Singleton<T>.Instance.GetComponent<Renderer>();
        }

        [Fact]
        public void TheStartShowsTheFirstMedia()
        {
            OpenExample();

            // Opened with no entity name, the scene starts at an ImageEntity named Hall. The image
            // manager's renderer is on and shows that image as _MainTex, while the video manager's
            // renderer stays off.
            var hall = Assert.IsType<ImageEntity>(Utility.ActiveMedia);
            Assert.Equal("Hall", hall.NiceName);
            Assert.True(ManagerRenderer<SphericalImageEntityManager>().enabled);
            Assert.Same(hall.Image, ManagerRenderer<SphericalImageEntityManager>().material.GetTexture("_MainTex"));
            Assert.False(ManagerRenderer<SphericalVideoEntityManager>().enabled);
        }

        [Fact]
        public void AFirstEntityThatNamesNothingIsLoggedAndNothingIsShown()
        {
            // Attic is passed as the first entity's name. The expected result is a logged message
            // and no MediaEntityManagerUtility in the scene.
            OpenExample("Attic");

            Assert.Contains("Did not find a first media.", Log);
            Assert.Null(UnityEngine.Object.FindObjectOfType<MediaEntityManagerUtility>());
        }

        [Fact]
        public void AnImageComesFromResourcesBeforeDiskAndFromMediaLoadRootWhenItsPathIsMissing()
        {
            // A texture registered as the hall asset must win over hall.png on disk. The linked
            // Garden image has no registration, and its 4 by 2 size identifies the file that was
            // loaded for it.
            var fromResources = new Texture2D(16, 16);
            Host.RegisterAsset("hall", fromResources);

            OpenExample();

            Assert.Same(fromResources, ((ImageEntity)Utility.ActiveMedia).Image);
            var garden = ((ImageEntity)Linked(Utility.ActiveMedia, 0)).Image;
            Assert.Equal(new[] { 4, 2 }, new[] { garden.width, garden.height });
        }

        [Fact]
        public void AVideoSwitchesTheVideoManagerOnWithThePathItFinds()
        {
            // Copies the example tour into the test folder and writes an empty lobby.mp4 under
            // StreamingAssets, so the video lookup has a file there to find.
            var tour = WriteTour(File.ReadAllText(Path.Combine(ExampleFolder, "tour.json")));
            var streamed = Path.Combine(Folder, "StreamingAssets", "lobby.mp4");
            Directory.CreateDirectory(Path.GetDirectoryName(streamed));
            File.WriteAllText(streamed, "");

            ExampleScene.Open(tour, "Lobby", ExampleFolder);
            // Each manager ignores an entity of the other type.
            Singleton<SphericalImageEntityManager>.Instance.EnableManager(Utility.ActiveMedia);
            // The image manager is handed the video entity and the video manager is handed the
            // linked entity, so hall.png must never reach the log.
            Singleton<SphericalVideoEntityManager>.Instance.EnableManager(Linked(Utility.ActiveMedia, 0));

            Assert.DoesNotContain("hall.png", Log);
            // The StreamingAssets path is logged followed by a newline.
            Assert.Contains(streamed + "\n", Log);
            Assert.True(ManagerRenderer<SphericalVideoEntityManager>().enabled);
            Assert.False(ManagerRenderer<SphericalImageEntityManager>().enabled);
            // The video renderer holds a texture whose four pixels are all black.
            var shown = (Texture2D)ManagerRenderer<SphericalVideoEntityManager>().material.GetTexture("_MainTex");
            Assert.Equal(new[] { Color.black, Color.black, Color.black, Color.black }, shown.GetPixels());

            // The streamed file is deleted, then the scene moves away from Lobby and back with
            // true as the second argument. After that, the bare name lobby.mp4 appears on a log
            // line of its own.
            File.Delete(streamed);
            var lobby = Utility.ActiveMedia;
            Utility.TransitionToMedia(Linked(lobby, 0), true);
            Utility.TransitionToMedia(lobby, true);

            Assert.Contains("\nlobby.mp4\n", Log);
        }

        [Fact]
        public void ATransitionSwapsTheMediaWhileTheScreenIsDipped()
        {
            OpenExample();
            // Runs 1.2 seconds first, which is longer than the 1.1 seconds the opening fade needs
            // to clear, so the tint starts at 0.
            Host.Run(1.2f);
            var events = new List<string>();
            // Each handler records the active media's name, and the tint alpha where it matters,
            // at the moment its event fires.
            MediaEntityManagerUtility.onTransitionBegin += e => events.Add("begin " + Utility.ActiveMedia.NiceName);
            MediaEntityManagerUtility.onTransitionSwitchMedia += e => events.Add("switch " + Utility.ActiveMedia.NiceName + " " + TintAlpha());
            MediaEntityManagerUtility.onTransitionSwitchComplete += e => events.Add("complete " + TintAlpha());

            Utility.TransitionToMedia(Linked(Utility.ActiveMedia, 0));
            // Only begin has fired right after the call, with Hall still active. One second later,
            // switch has fired with Garden active at alpha 1, followed by complete at alpha 0.
            Assert.Equal(new[] { "begin Hall" }, events);
            Host.Run(1);

            Assert.Equal(new[] { "begin Hall", "switch Garden 1", "complete 0" }, events);
        }

        private static float TintAlpha()
        {
            // Reads the member named Material from ScreenTint.Instance and returns the alpha of
            // its _Tint colour, where 1 is fully tinted and 0 is clear.
            return ExampleScene.Get<Material>(ScreenTint.Instance, "Material").GetColor("_Tint").a;
        }

        [Fact]
        public void TheScreenStartsTintedAndFadesToClear()
        {
            OpenExample();

            // One step after opening, alpha is exactly 1. After a further 1.1 seconds it is
            // exactly 0.
            Host.Step();
            Assert.Equal(1, TintAlpha());
            Host.Run(1.1f);
            Assert.Equal(0, TintAlpha());
        }

        [Fact]
        public void AManagerWithoutRendererIsNotRegistered()
        {
            // Clears Renderer on the image manager in the Resources prefab before opening. The
            // image manager then logs an error and is not registered: no media becomes active and
            // GetValidManager finds nothing for an ImageEntity, though it still finds a manager
            // for a VideoEntity.
            ExampleScene.Set(Resources.Load<GameObject>("SphericalImageEntityManager").GetComponent<SphericalImageEntityManager>(), "Renderer", null);

            OpenExample();

            Assert.Contains("No renderer assigned.", Log);
            Assert.Null(Utility.ActiveMedia);
            Assert.Null(Utility.GetValidManager(new ImageEntity()));
            Assert.NotNull(Utility.GetValidManager(new VideoEntity()));
        }

        [Fact]
        public void TheMouseTurnsTheCameraAndPitchStaysWithinNinetyDegrees()
        {
            var scene = OpenExample();

            // A horizontal move of 30 for one second gives about 30 degrees of yaw, within half a
            // degree.
            Host.MoveMouse(30, 0);
            Host.Run(1);
            Assert.InRange(scene.MouseLook.transform.localRotation.eulerAngles.y, 29.5f, 30.5f);

            // A vertical move of 400 would pass 90 degrees. The check that forward's y magnitude
            // is above 0.999 shows the camera stops pointing nearly straight up or down instead of
            // flipping over.
            Host.MoveMouse(0, 400);
            Host.Run(1);
            var forward = scene.MouseLook.transform.localRotation * Vector3.forward;
            Assert.True(System.Math.Abs(forward.y) > 0.999f, "forward " + forward.y + ", " + forward.z);
        }

        [Fact]
        public void InTheEditorTheMouseTurnsACameraWithTheDefaultSettings()
        {
            // With Application.isEditor set, an ImprovedMouseLook added with only its default
            // settings still turns 30 degrees.
            Application.isEditor = true;
            var camera = new GameObject("Camera").AddComponent<ImprovedMouseLook>();

            Host.MoveMouse(30, 0);
            Host.Run(1);
            Assert.InRange(camera.transform.localRotation.eulerAngles.y, 29.5f, 30.5f);
        }

        [Fact]
        public void TheStereoEyeTellsTheShaderItsEyeBeforeEachRender()
        {
            var scene = OpenExample();

            // With the eye the scene starts with, the global _Eye is 1 after a step. After
            // switching to Right and stepping again, it is 0.
            Host.Step();
            Assert.Equal(1, Shader.GetGlobalFloat("_Eye"));
            scene.Eye.Eye = StereoEye.Eyes.Right;
            Host.Step();
            Assert.Equal(0, Shader.GetGlobalFloat("_Eye"));
        }
    }
}
