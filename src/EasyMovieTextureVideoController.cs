/*
 * Implements each VideoController operation with an empty body, so loading, playing, stopping,
 * unloading, setting a path or setting a renderer through this class has no effect.
 */
using UnityEngine;

namespace ElreTix
{
    public class EasyMovieTextureVideoController : VideoController
    {
        public override void Load()
        {
        }

        public override void Play()
        {
        }

        public override void SetFilePath(string path)
        {
        }

        public override void Stop()
        {
        }

        public override void UnLoad()
        {
        }

        public override void SetRenderTarget(Renderer renderer)
        {
        }
    }
}
