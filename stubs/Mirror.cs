// Stand-in for Mirror's NetworkManager: it only keeps whether it is host, client or offline.
namespace Mirror;

public class NetworkManager : UnityEngine.MonoBehaviour
{
    public string networkAddress, mode = "offline";

    public void StartHost() => mode = "host";

    public void StopHost() => mode = "offline";

    public void StartClient() => mode = "client";
}
