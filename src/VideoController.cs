/*
 * Defines the playback contract that every video backend implements: path, load, play, stop and
 * unload. Both SetRenderTarget overloads do nothing unless overridden. OnVideoComplete is a public
 * callback field.
 */
using System;
using UnityEngine;

namespace ElreTix
{
    public abstract class VideoController : MonoBehaviour
    {
        public Action OnVideoComplete;

        public abstract void SetFilePath(string path);

        public abstract void Play();

        public abstract void Load();

        public abstract void Stop();

        public abstract void UnLoad();

        public virtual void SetRenderTarget(Material material, string property)
        {

        }

        public virtual void SetRenderTarget(Renderer renderer)
        {
            
        }
    }
}
