// Stand-in for ExitGames.Client.Photon's SendOptions and EventData: the event as this client receives it.
namespace ExitGames.Client.Photon
{
    public struct SendOptions
    {
        public bool Reliability { get; set; }
    }

    public class EventData
    {
        public byte Code;
        public object CustomData { get; internal set; }
        public int Sender { get; internal set; }
        public override string ToString() => "Event " + Code + " from " + Sender + ": " + CustomData;
    }
}
