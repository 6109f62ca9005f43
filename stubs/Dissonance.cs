// Stand-in for Dissonance: the local player is the one player, in the rooms joined and not left.
namespace Dissonance;

public record struct RoomMembership(string RoomName);

public class Rooms : List<string>
{
    public RoomMembership Join(string roomName)
    {
        Add(roomName);
        return new RoomMembership(roomName);
    }

    public void Leave(RoomMembership membership) => Remove(membership.RoomName);
}

public record VoicePlayerState(IList<string> Rooms);

public class DissonanceComms : UnityEngine.MonoBehaviour
{
    public readonly Rooms Rooms = new();

    public VoicePlayerState[] Players => new[] { new VoicePlayerState(Rooms) };
}

public class VoiceReceiptTrigger : UnityEngine.MonoBehaviour
{
    public string RoomName;
}
