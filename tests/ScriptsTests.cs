/*
 * Each test gets a new Scene and its own second MQTT client on localhost, so a broker must be
 * running there. The tests publish room lists through that client and record what it receives on
 * topics it subscribes to. Broker messages reach the scene on another thread, so UpdateUntil keeps
 * sending Update until the expected state shows up.
 */
using System.Collections.Concurrent;
using System.Net;
using System.Text;
using uPLibrary.Networking.M2Mqtt.Messages;
using Xunit;

public class ScriptsTests
{
    readonly Scene scene = new();

    readonly ConcurrentQueue<string> published = new();

    readonly uPLibrary.Networking.M2Mqtt.MqttClient broker;

    /// <summary>
    /// Whatever this client receives is stored as the topic, a space, then the UTF-8 payload.
    /// </summary>
    public ScriptsTests() => broker = new("localhost", (topic, message) => published.Enqueue(topic + " " + Encoding.UTF8.GetString(message)));

    // Each room is "id host", named "lab" and created in the month of its id.
    void PublishRooms(params string[] idsAndHosts) => broker.Publish("narvibrain/multiuser/roomlist", Encoding.UTF8.GetBytes(
        "{\"rooms\":[" + string.Join(",", idsAndHosts.Select(room => $"{{\"name\":\"lab\",\"id\":\"{room[0]}\",\"created\":\"2026-0{room[0]}\",\"host\":\"{room[2..]}\"}}")) + "]}"));

    // Runs Update until the condition holds, five seconds at most.
    void UpdateUntil(Func<bool> condition)
    {
        // Each pass sends Update so queued broker messages get decoded, then sleeps to give more
        // messages time to arrive.
        for (int i = 0; i < 500 && !condition(); i++)
        {
            scene.Send("Update");
            Thread.Sleep(10);
        }
        // The condition is checked once more so that running out of time fails the test.
        Assert.True(condition());
    }

    [Fact]
    public void MirrorCopiesTheOriginal()
    {
        // Only the mirror object gets Start and Update, so the only other code that runs here is
        // the test setting the status text.
        scene.mirror.SendMessage("Start");
        scene.voice.StatusText.text = "Room: a";
        scene.mirror.SendMessage("Update");
        Assert.Equal("Room: a", scene.mirrorLabel.text);
    }

    [Fact]
    public void WebRTCTestCreatesAPeer()
    {
        scene.webRTC.SendMessage("Start");
        Assert.NotNull(scene.webRTC.GetComponent<WebRTCTest>().localPeer);
    }

    [Fact]
    public void StartConnects()
    {
        var log = new StringWriter();
        // Console output is captured before Start so the connect message can be found in it.
        Console.SetOut(log);
        scene.Send("Start");
        Assert.Contains("MQTT CONNECTED", log.ToString());
    }

    [Fact]
    public void RoomListPicksNewestOwnRoomOrFallbackAndHeartbeatReportsIt()
    {
        // The plus sign matches any single room name, so holoIP heartbeats from every room reach
        // the published queue.
        broker.Subscribe(new[] { "narvibrain/+/holoIP" }, new byte[] { MqttMsgBase.QOS_LEVEL_AT_LEAST_ONCE });
        scene.Send("Start");
        string me = Environment.MachineName;
        PublishRooms("1 " + me, "2 " + me, "3 other");
        // Rooms 1 and 2 belong to this machine and room 3 does not. The expected room2_lab is
        // built from id 2 and the name lab.
        UpdateUntil(() => scene.voice.room == "room2_lab");
        Assert.Equal("room2_lab", scene.voice.receiptTrigger.RoomName);
        Assert.Equal("host", scene.manager.GetComponent<Mirror.NetworkManager>().mode);

        for (int i = 0; i < 40; i++) scene.Send("FixedUpdate");
        Assert.Equal("Room: room2_lab\nNo. in room: 1\n", scene.voice.StatusText.text);
        // The heartbeat is expected to carry the second address in this host's DNS entry.
        UpdateUntil(() => published.Contains("narvibrain/room2_lab/holoIP " + Dns.GetHostEntry(Dns.GetHostName()).AddressList[1]));

        // An empty roomlist payload comes first, then a list holding only another machine's room.
        // The single player must end up in room00_dmt alone, so room2_lab must have been left.
        broker.Publish("narvibrain/multiuser/roomlist", new byte[0]);
        PublishRooms("4 other");
        UpdateUntil(() => scene.voice.room == "room00_dmt");
        Assert.Equal(new[] { "room00_dmt" }, scene.voice.comms.Players.Single().Rooms);
    }
}
