using System;
using UnityEngine;

namespace ElreTix
{
    /// <summary>
    /// Data placed on a media entity at a position given as a horizontal and vertical fraction.
    /// </summary>
    public class MappedData
    {
        public int ParentUID;
        public Vector2 PositionV2;
        [NonSerialized] public MediaEntity ParentEntity;
    }

    public class HotspotLinkData : MappedData
    {
        public int TargetUID;
        [NonSerialized] public MediaEntity TargetEntity;
    }

    public class MessageData : MappedData
    {
        public string Message;
    }
}
