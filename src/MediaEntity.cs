using System.Collections.Generic;
using UnityEngine;

namespace ElreTix
{
    public enum ScopicModes { Mono, Stereo };

    /// <summary>
    /// One piece of media in the tour, built from its node by TourDeserializer.
    /// </summary>
    public class MediaEntity
    {
        public int UID;
        public string NiceName;
        public string MediaPath;
        public string FileName;
        public ScopicModes ScopicMode;
        public List<MappedData> MappedData = new List<MappedData>();
    }

    public class ImageEntity : MediaEntity
    {
        public Texture2D Image;
    }

    public class VideoEntity : MediaEntity
    {
    }
}
