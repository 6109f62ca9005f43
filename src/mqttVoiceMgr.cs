/*
 * Acts as an MQTT client that watches a shared room list, picks the newest room hosted by this
 * machine, and moves both the Mirror host and the Dissonance voice room to it through SwitchRoom.
 * It also publishes this machine's address to the current room's topic on a fixed-step timer and
 * shows the room and its member count in a status label. The room field is shared state:
 * DecodeMessage changes it, and the periodic publish reads it.
 */
using System.Text;
using UnityEngine;
using System;
using Mirror;
using System.Linq;
using System.Net;
using Dissonance;
using uPLibrary.Networking.M2Mqtt.Messages;

public class mqttVoiceMgr : M2MqttUnity.M2MqttUnityClient
{
    private NetworkManager NetMan;

    public bool isServer;

    bool isConnected;

    public DissonanceComms comms;

    public TMPro.TextMeshProUGUI StatusText;

    public string room = "invalid room";

    RoomMembership Membership;

    public VoiceReceiptTrigger receiptTrigger;

    int count = 0;

    protected override void Start()
    {
        // Set before base.Start so the base client's start logic sees these values.
        isEncrypted = false;
        autoConnect = true;
        ConnectionSucceeded += () =>
        {
            Debug.Log("MQTT CONNECTED");
        };

        base.Start();
        NetMan = GetComponent<NetworkManager>();

        

    }

    


    void BeginCommunication(string ip)
    {
        if (isConnected) return;
        NetMan.networkAddress = ip;

        if (!isServer)
        {
            NetMan.StartClient();
            isConnected = true;
        }
    }
    #region Network Management



    protected override void SubscribeTopics()
    {
        client.Subscribe(new string[] { "narvibrain/multiuser/roomlist" }, new byte[] { MqttMsgBase.QOS_LEVEL_AT_LEAST_ONCE });

        base.SubscribeTopics();
    }

    public void SwitchRoom(string newRoom)
    {
        // The old membership is left and the host is stopped before the room changes, then both
        // are restarted under the new name.
        comms.Rooms.Leave(Membership);

        NetMan.StopHost();

        room = newRoom;
        receiptTrigger.RoomName = room;

        NetMan.StartHost();

        Membership = comms.Rooms.Join(room);
    }


    protected override void DecodeMessage(string topic, byte[] message)
    {
        string msg = Encoding.UTF8.GetString(message);
        Debug.Log("Got " + msg + " on " + topic);
        if (msg == "") return; // we get several empty messages

        if (topic == "narvibrain/multiuser/roomlist")
        {
            // Keeps only rooms whose host matches this machine's name, newest first; created is
            // compared as a string, not parsed as a time.
            var sortedRooms = JsonUtility.FromJson<RoomData>(msg).rooms.Where(ro=>ro.host == Environment.MachineName).OrderByDescending(r => r.created).ToArray();
            // Fallback room used when no listed room belongs to this machine.
            string roomName = "room00_dmt";

            if (sortedRooms.Length >= 1)
            {
                // For example, id "7" and name "lab" give "room7_lab".
                roomName = "room" + sortedRooms[0].id + "_" + sortedRooms[0].name;
            }

            // Repeated list messages naming the same room do not restart the host.
            if (room != roomName)
            {
                SwitchRoom(roomName);
                Debug.Log("Switch");
            }

        }
        
        base.DecodeMessage(topic, message);
    }


    [Serializable]
    public class Room
    {
        public string name;
        public string id;
        public string created;
        public string host;
    }

    [Serializable]
    public class RoomData
    {
        public string lastChanged;
        public Room[] rooms;
    }


    void FixedUpdate()
    {
        count++;
        // Runs on every 40th physics step, which is 0.8 s at the default 0.02 s fixed timestep.
        if (count % 40 == 0) 
        {
           

            IPHostEntry host;

            host = Dns.GetHostEntry(Dns.GetHostName());
            // Publishes the second resolved address, or the only one.
            var address = host.AddressList.ElementAtOrDefault(1) ?? host.AddressList[0];
            
            Debug.Log(address);
            // The topic includes the room, so after a switch the address is published under the
            // new room.
            client.Publish("narvibrain/" + room + "/holoIP", Encoding.UTF8.GetBytes(address.ToString()));
            // Counts players whose room list contains the current room.
            StatusText.text = String.Format("Room: {0}\nNo. in room: {1}\n", 
                                                                            room, 
                                                                            comms.Players.Count(ps => ps.Rooms.Contains(room)));
        }
        
    }


    #endregion

}
