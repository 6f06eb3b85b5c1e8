/*
 * Finds other players on the local network with one UDP broadcast. StartBroadcast starts a
 * background thread, and that thread sends the request. For 5000 ms it then reads answers and
 * passes each one to AddPlayer. AddPlayer parses the answer and adds the player under a lock on
 * _players. PlayerDiscovered reads the list under the same lock, so the UI thread can poll it
 * while answers still arrive. The list is never cleared, so players found by earlier broadcasts
 * stay in it.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Assets.Scripts.Business.NetworkAnalyses
{
    /// <summary>
    /// Finds the other players on the local network: StartBroadcast sends one UDP broadcast and
    /// collects the answers ("name|model") in the background; PlayerDiscovered lists the players
    /// that answered so far.
    /// </summary>
    public class ZmcNetworkAnalyse
    {
        public const int DiscoveryPort = 8990;
        private const string DiscoveryRequest = "ZMC_DISCOVERY";
        private const int ListenMilliseconds = 5000;

        private readonly List<DiscoveredPlayer> _players = new List<DiscoveredPlayer>();

        /// <summary>
        /// Returns a copy taken under the lock, so a caller can enumerate it while the thread keeps
        /// adding players.
        /// </summary>
        public IEnumerable<DiscoveredPlayer> PlayerDiscovered
        {
            get
            {
                lock (_players)
                {
                    return _players.ToArray();
                }
            }
        }

        /// <summary>
        /// Each call starts a new thread and sends a new broadcast. A background thread does not
        /// keep the process alive when it exits.
        /// </summary>
        public void StartBroadcast()
        {
            var thread = new Thread(Broadcast) { IsBackground = true };
            thread.Start();
        }

        private void Broadcast()
        {
            try
            {
                using (var client = new UdpClient())
                {
                    client.EnableBroadcast = true;
                    // Receive gives up after 500 ms and throws SocketException, which the loop
                    // skips. The end time is therefore checked at least twice a second, and with
                    // no answers about ten waits fill the window.
                    client.Client.ReceiveTimeout = 500;

                    var request = Encoding.UTF8.GetBytes(DiscoveryRequest);
                    client.Send(request, request.Length, new IPEndPoint(IPAddress.Broadcast, DiscoveryPort));

                    var end = DateTime.UtcNow.AddMilliseconds(ListenMilliseconds);
                    while (DateTime.UtcNow < end)
                    {
                        IPEndPoint sender = null;
                        byte[] answer;
                        try
                        {
                            answer = client.Receive(ref sender);
                        }
                        catch (SocketException)
                        {
                            continue;
                        }

                        AddPlayer(sender, Encoding.UTF8.GetString(answer));
                    }
                }
            }
            catch (Exception ex)
            {
                // Any other failure, such as a socket that cannot be created, ends the search and
                // is only logged.
                UnityEngine.Debug.LogException(ex);
            }
        }

        private void AddPlayer(IPEndPoint sender, string answer)
        {
            // A packet that holds the request text itself is not an answer, so it is skipped like
            // an empty one.
            if (sender == null || string.IsNullOrEmpty(answer) || answer == DiscoveryRequest)
                return;

            // The answer "Living room|Model X" gives the name "Living room" and the model "Model
            // X". An answer with no '|' gets an empty model, and parts after the second are
            // ignored.
            var parts = answer.Split('|');
            var bytes = sender.Address.GetAddressBytes();
            // Only IPv4 senders are kept, because the address must fit the four bytes read into
            // Ip.
            if (bytes.Length != 4)
                return;

            var player = new DiscoveredPlayer
            {
                // IPAddress(long) reads the address in network order from the low bytes.
                Ip = BitConverter.ToUInt32(bytes, 0),
                Name = parts[0],
                ZappitiPlayerModel = parts.Length > 1 ? parts[1] : string.Empty
            };

            lock (_players)
            {
                // Players are matched by address, so the first answer from an address is kept and
                // later answers from it are dropped.
                if (!_players.Exists(k => k.Ip == player.Ip))
                    _players.Add(player);
            }
        }
    }

    /// <summary>
    /// A player that answered the discovery broadcast.
    /// </summary>
    public class DiscoveredPlayer
    {
        public long Ip { get; set; }

        public string Name { get; set; }

        public string ZappitiPlayerModel { get; set; }
    }
}
