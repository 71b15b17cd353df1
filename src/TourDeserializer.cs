/*
 * Parses a JSON tour from a TextAsset with FullSerializer and turns its nodes into image and video
 * MediaEntity objects. It links each mapped item to its parent entity and each hotspot link to its
 * target, then picks the starting entity. LoadNetwork runs these steps in a fixed order, because
 * every link resolves UIDs against AllMedia, which is only filled by the first step.
 * OnNetworkLoaded is raised synchronously at the end, while images read from disk may still be
 * loading in coroutines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using FullSerializer;
using UnityEngine;
using ElreTix;

namespace ElreTix
{
    public class TourDeserializer : MonoBehaviour
    {   
        [Header("Virtual Tour Data File")]
        [Tooltip("Open up the deserialiser - You could easily convert from TextAsset to an alternative text format.")]
        [SerializeField] private TextAsset InputData;
        [Header("Initial State")] 
        [Tooltip("A UID, File name, or file path.")]
        [SerializeField] private string FirstEntity;
        [Header("Advanced")]
        [Tooltip("If Resources cannot find a media entity, VTN will attempt to load the media from MediaLoadRoot/Filename.extension.")] 
        [SerializeField] private string MediaLoadRoot;
        /// <summary>
        /// Invoked without a null check, so something must subscribe before LoadNetwork is called.
        /// </summary>
        public Action OnNetworkLoaded;
        public MediaEntity FirstMediaEntity;
        
        /// <summary>
        /// Lookups scan this list in insertion order and return the first entity whose UID matches.
        /// </summary>
        private readonly List<MediaEntity> AllMedia = new List<MediaEntity>();

        public void LoadNetwork()
        {
            // Throws if the JSON cannot be parsed or deserialized, or if FullSerializer reports
            // warnings.
            var virtualTour = Deserialize(typeof(VirtualTour), InputData.text);
            var allNodeData = ((VirtualTour) virtualTour).Data;
            
            LoadAllMedia(allNodeData);
            LoadAllHotspotLinks(allNodeData);
            LoadAllHotspotEntities(allNodeData);
            InitialiseFirstEntity();
            
            OnNetworkLoaded.Invoke();
        }

        private void InitialiseFirstEntity()
        {    
            foreach (var media in AllMedia)
            {
                // The first entity in list order that matches on any of the four fields wins. For
                // example, a FirstEntity of "12" matches an entity whose UID is 12, or one whose
                // name is "12".
                if (media.NiceName == FirstEntity 
                || media.MediaPath == FirstEntity 
                || media.FileName == FirstEntity 
                || media.UID.ToString() == FirstEntity)
                {
                    FirstMediaEntity = media;
                    return;
                }
            }
            
            // FirstMediaEntity stays null here.
            Debug.Log("Did not find a first media. Have you set a 'First Entity' in the Network Deserializer?");
        }

        private void LoadAllMedia(List<NodeData> data)
        {
            foreach (var nodeData in data)
            {
                if (nodeData is ImageMediaNodeData)
                {
                    var typedNodeData = (ImageMediaNodeData) nodeData;
                
                    var imageEntity = new ImageEntity
                    {
                        UID = typedNodeData.UID,
                        NiceName = typedNodeData.NiceName,
                        MediaPath = typedNodeData.MediaPath,
                        FileName = typedNodeData.FileName,
                        ScopicMode = typedNodeData.ScopicMode
                    };
                    
                    // This may only start a coroutine, so the entity can be added before its Image
                    // is set.
                    LoadImageMedia(imageEntity);
                    AllMedia.Add(imageEntity);
                }

                // Video entities are only recorded; no media is loaded for them here.
                if (nodeData is VideoMediaNodeData)
                {
                    var typedNodeData = (VideoMediaNodeData) nodeData;
                
                    var videoEntity = new VideoEntity
                    {
                        UID = typedNodeData.UID,
                        NiceName = typedNodeData.NiceName,
                        MediaPath = typedNodeData.MediaPath,
                        FileName = typedNodeData.FileName,
                        ScopicMode = typedNodeData.ScopicMode
                    };

                    AllMedia.Add(videoEntity);
                }
            }
        }

        private void LoadAllHotspotLinks(List<NodeData> data)
        {
            foreach (var nodeData in data)
                foreach (var mappedData in nodeData.MappedData)
                {
                    if (mappedData is HotspotLinkData)
                    {  
                        var typedHotspot = (HotspotLinkData) mappedData;
                        var targetMedia = GetEntityFromUID(typedHotspot.TargetUID);
                        
                        // An unknown target UID leaves TargetEntity as it came from the JSON.
                        if (targetMedia != null)
                             typedHotspot.TargetEntity = targetMedia;
                    }

                    // Every mapped item gets a parent, not only hotspot links, and is appended to
                    // that parent's list.
                    var parentMedia = GetEntityFromUID(mappedData.ParentUID);
                    if (parentMedia != null)
                    {
                        mappedData.ParentEntity = parentMedia;
                        parentMedia.MappedData.Add(mappedData);
                    }
                }
        }

        private void LoadAllHotspotEntities(List<NodeData> data)
        {
            foreach (var nodeData in data)
            {
                if(nodeData is MediaNodeData)
                {
                    var typedEntity = (MediaNodeData) nodeData;
                    var targetEntity = GetEntityFromUID(typedEntity.UID);

                    // Assigns the node's own MappedData list to the entity, replacing the list
                    // object that was appended to during linking.
                    targetEntity.MappedData = typedEntity.MappedData;
                }
            }
        }
        
        private MediaEntity GetEntityFromUID(int UID)
        {
            foreach (var entity in AllMedia)
                if (entity.UID == UID)
                    return entity;

            return null;
        }
        
        private void LoadImageMedia(ImageEntity imageEntity)
        {
            // Resources is searched by file name alone. For example, a MediaPath of
            // "Tours/lobby.jpg" is looked up as "lobby".
            var tex = Resources.Load<Texture2D>(Path.GetFileNameWithoutExtension(imageEntity.MediaPath));

            if (tex == null)
            {
                // Next, MediaPath is tried as a file path. Failing that, the file name is tried
                // under MediaLoadRoot, so "Tours/lobby.jpg" becomes Path.Combine(MediaLoadRoot,
                // "lobby.jpg"). If neither exists, Image is left unset and nothing is logged.
                if (File.Exists(imageEntity.MediaPath))
                {
                    StartCoroutine(IELoadImageFromPath(imageEntity.MediaPath, imageEntity));
                    return;
                }

                if (MediaLoadRoot != string.Empty)
                {
                    var endFilename = Path.GetFileName(imageEntity.MediaPath);
                    var newPath = Path.Combine(MediaLoadRoot, endFilename);
                    
                    if (File.Exists(newPath))
                    {
                        StartCoroutine(IELoadImageFromPath(newPath, imageEntity));
                        return;
                    }
                }
            }
            else
            {
                imageEntity.Image = tex;
            }
        }
        
        private IEnumerator IELoadImageFromPath(string path, ImageEntity imageEntity)
        {
            // WWW needs a URL, so the local path gets the file scheme.
            path = "file:///" + path;

            using (var www = new WWW(path))
            {
                // Polls once per frame until the request has finished.
                while (!www.isDone)
                    yield return null;

                if (www.error == null)
                {
                    // The 2x2 texture is only a target; LoadImageIntoTexture resizes it to the
                    // loaded image.
                    imageEntity.Image = new Texture2D(2, 2);
                    www.LoadImageIntoTexture(imageEntity.Image);
                }
                else
                    Debug.Log(www.error);
            }
        }
        
        /// <summary>
        /// A single static serializer is shared by Serialize and Deserialize.
        /// </summary>
        static readonly fsSerializer _serializer = new fsSerializer();

        public static string Serialize(Type type, object value)
        {
            // serialize the data
            fsData data;
            // Throws on failure or on warnings, just as Deserialize does.
            _serializer.TrySerialize(type, value, out data).AssertSuccessWithoutWarnings();

            // emit the data via JSON
            return fsJsonPrinter.CompressedJson(data);
        }

        public static object Deserialize(Type type, string serializedState)
        {
            // step 1: parse the JSON data
            var data = fsJsonParser.Parse(serializedState);

            // step 2: deserialize the data
            object deserialized = null;
            // Starting from null lets FullSerializer create the instance of the requested type.
            _serializer.TryDeserialize(data, type, ref deserialized).AssertSuccessWithoutWarnings();

            return deserialized;
        }
    }
}
