using UnityEngine;
using Unity.WebRTC;

public class WebRTCTest : MonoBehaviour
{
    public RTCPeerConnection localPeer;

    // Start is called before the first frame update
    void Start()
    {
        // Creates one peer connection with default settings when the component starts.
        localPeer = new RTCPeerConnection();
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
