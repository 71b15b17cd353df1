/*
 * Loads the tour network on Awake and, when its loaded callback fires, transitions to the first
 * media entity if one was found.
 */
using UnityEngine;
using ElreTix;

public class ExampleTour : MonoBehaviour
{
    [SerializeField] private TourDeserializer NetworkDeserializer;

    private void Awake()
    {
        NetworkDeserializer.OnNetworkLoaded += OnNetworkLoaded;
        NetworkDeserializer.LoadNetwork();
    }

    private void OnNetworkLoaded()
    {
        if(NetworkDeserializer.FirstMediaEntity != null)
            Singleton<MediaEntityManagerUtility>.Instance.TransitionToMedia(NetworkDeserializer.FirstMediaEntity, true);
    }
}
