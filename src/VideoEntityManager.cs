/*
 * Plays video entities through a VideoController. Enabling resolves the entity's file name to a
 * path, points the controller at this manager's renderer, then loads and plays. Disabling stops
 * and unloads after the base hides the renderer. IsSupported returns true, so the utility keeps
 * this manager once Initialise succeeds.
 */
using System.IO;

using UnityEngine;

namespace ElreTix
{
    public class VideoEntityManager : MediaEntityManager<VideoEntity>
    {
        public VideoController VideoController;

        public override void EnableManager(MediaEntity entity)
        {
            base.EnableManager(entity);
            // The base ignores an entity of another type, or a call before Initialise.
            if (CastEntity != entity) return;

            var Path = FindLocalMediaPath(entity.FileName);

            Debug.Log(Path);

            if (VideoController != null)
            {
                VideoController.SetRenderTarget(Renderer);
                VideoController.SetFilePath(Path);
                VideoController.Load();
                VideoController.Play();
            }
        }

        public override void DisableManager()
        {
            base.DisableManager();

            if (VideoController != null)
            {
                VideoController.Stop();
                VideoController.UnLoad();
            }
        }

        public override bool IsSupported()
        {
            return true;
        }

        /// <summary>
        /// Tries the path as given, then the bare file name under StreamingAssets, and otherwise
        /// returns the bare name. For example, a missing dir/clip.mp4 becomes
        /// StreamingAssets/clip.mp4 if that file exists, and clip.mp4 if it does not.
        /// </summary>
        protected string FindLocalMediaPath(string path)
        {
            //If file exists in default path, return
            if (File.Exists(path)) return path;
            {
                var name = Path.GetFileName(path);
                var pathToCheck = StreamingAssetsRelativePath(name);
                if (File.Exists(pathToCheck))
                    return pathToCheck;

                return name;
            }
        }

        private static string StreamingAssetsRelativePath(string fileName)
        {
            return Path.Combine(Application.streamingAssetsPath, fileName);
        }
    }
}
