// The start: plays Unity's part and prints the mirror label whenever it changes, until Ctrl+C.
using UnityEngine;

var scene = new Scene();
// Start reaches every component once before the loop's first FixedUpdate.
scene.Send("Start");
string shown = null;
while (true)
{
    scene.Send("FixedUpdate");
    scene.Send("Update");
    // The assignment inside WriteLine records what was printed. A label that has not changed since
    // then, including a null label at the start, prints nothing.
    if (scene.mirrorLabel.text != shown) Console.WriteLine(shown = scene.mirrorLabel.text);
    // A 20 ms pause makes at most about 50 frames a second.
    Thread.Sleep(20);
}

// The scene, wired as the inspector would.
public class Scene
{
    public readonly GameObject manager = new(), status = new(), mirror = new(), webRTC = new();

    public readonly mqttVoiceMgr voice;

    public readonly TMPro.TextMeshProUGUI mirrorLabel;

    public Scene()
    {
        manager.AddComponent<Mirror.NetworkManager>();
        voice = manager.AddComponent<mqttVoiceMgr>();
        voice.comms = manager.AddComponent<Dissonance.DissonanceComms>();
        voice.receiptTrigger = manager.AddComponent<Dissonance.VoiceReceiptTrigger>();
        voice.StatusText = status.AddComponent<TMPro.TextMeshProUGUI>();
        mirrorLabel = mirror.AddComponent<TMPro.TextMeshProUGUI>();
        // The mirror component gets the voice manager's status label as its original.
        mirror.AddComponent<MirrorText>().original = voice.StatusText;
        webRTC.AddComponent<WebRTCTest>();
    }

    public void Send(string methodName)
    {
        // The array order sets which components receive a message first: the manager object's,
        // then status, mirror and WebRTC. Within one object, components are called in the order
        // they were added.
        foreach (var gameObject in new[] { manager, status, mirror, webRTC }) gameObject.SendMessage(methodName);
    }
}
