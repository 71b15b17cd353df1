using System.Collections.Generic;

namespace ElreTix
{
    /// <summary>
    /// The tour file: one node a media entity, each holding its mapped data.
    /// </summary>
    public class VirtualTour
    {
        public List<NodeData> Data;
    }

    public class NodeData
    {
        public List<MappedData> MappedData = new List<MappedData>();
    }

    public class MediaNodeData : NodeData
    {
        public int UID;
        public string NiceName;
        public string MediaPath;
        public string FileName;
        public ScopicModes ScopicMode;
    }

    public class ImageMediaNodeData : MediaNodeData
    {
    }

    public class VideoMediaNodeData : MediaNodeData
    {
    }
}
