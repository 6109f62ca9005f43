// Replacements for M2Mqtt and M2MqttUnity's base client, which hand on to MQTTnet.
using System.Buffers;
using System.Collections.Concurrent;
using MQTTnet;
using MQTTnet.Protocol;

namespace uPLibrary.Networking.M2Mqtt
{
    public class MqttClient
    {
        readonly IMqttClient client = new MqttClientFactory().CreateMqttClient();

        /// <summary>
        /// Here the constructor takes the receive callback and connects at once, blocking, whereas
        /// M2Mqtt's constructor only stores the host and connects later in Connect.
        /// </summary>
        public MqttClient(string brokerHostName, Action<string, byte[]> received)
        {
            client.ApplicationMessageReceivedAsync += e =>
            {
                received(e.ApplicationMessage.Topic, e.ApplicationMessage.Payload.ToArray());
                return Task.CompletedTask;
            };
            client.ConnectAsync(new MqttClientOptionsBuilder().WithTcpServer(brokerHostName).Build()).Wait();
        }

        public void Subscribe(string[] topics, byte[] qosLevels)
        {
            for (int i = 0; i < topics.Length; i++) client.SubscribeAsync(topics[i], (MqttQualityOfServiceLevel)qosLevels[i]).Wait();
        }

        public void Publish(string topic, byte[] message) => client.PublishBinaryAsync(topic, message).Wait();
    }
}

namespace uPLibrary.Networking.M2Mqtt.Messages { public class MqttMsgBase { public const byte QOS_LEVEL_AT_LEAST_ONCE = 1; } }

namespace M2MqttUnity
{
    public class M2MqttUnityClient : UnityEngine.MonoBehaviour
    {
        public bool isEncrypted, autoConnect;

        public event Action ConnectionSucceeded;

        protected uPLibrary.Networking.M2Mqtt.MqttClient client;

        // Messages wait here for Update, on the main loop.
        readonly ConcurrentQueue<(string, byte[])> received = new();

        protected virtual void Start()
        {
            if (!autoConnect) return;
            // The broker is always localhost here, unlike M2MqttUnity, which uses its configured
            // broker.
            client = new("localhost", (topic, message) => received.Enqueue((topic, message)));
            SubscribeTopics();
            ConnectionSucceeded?.Invoke();
        }

        protected virtual void Update()
        {
            while (received.TryDequeue(out var message)) DecodeMessage(message.Item1, message.Item2);
        }

        protected virtual void SubscribeTopics() { }

        protected virtual void DecodeMessage(string topic, byte[] message) { }
    }
}
