// Replacement for the SMS gateway's client library, which no registry serves. It holds only the
// members that ExcelClient calls and talks to the gateway stand-in over TCP on 127.0.0.1:9500,
// one line per command with tab-separated fields (see stubs/SMSGateway).
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace SMSClient
{
    public delegate void SimpleEventHandler(object sender, EventArgs e);
    public delegate void ErrorEventHandler(object sender, ErrorEventArgs e);
    public delegate void DeliveryEventHandler(object sender, DeliveryEventArgs e);

    public class ErrorEventArgs : EventArgs
    {
        public string ErrorMessage { get; set; }
    }

    public class DeliveryEventArgs : EventArgs
    {
        public string Messageid { get; set; }
        public string Senderaddress { get; set; }
        public string Messagedata { get; set; }
    }

    public class ozSMSClient
    {
        public event SimpleEventHandler OnClientConnected;
        public event SimpleEventHandler OnClientDisconnected;
        public event ErrorEventHandler OnClientConnectionError;
        public event DeliveryEventHandler OnMessageAcceptedForDelivery;
        public event DeliveryEventHandler OnMessageReceived;
        private TcpClient connection;
        private StreamWriter writer;

        /// <summary>
        /// Setting true connects, and reading it back tells whether that succeeded; setting false
        /// closes the connection. Events are raised from the reading thread.
        /// </summary>
        public bool Connected
        {
            get { return connection != null; }
            set
            {
                if (value && connection == null)
                    Connect();
                else if (!value && connection != null)
                    Interlocked.Exchange(ref connection, null).Close();
            }
        }

        private void Connect()
        {
            var tcp = new TcpClient();
            try
            {
                tcp.Connect("127.0.0.1", 9500);
            }
            catch (SocketException e)
            {
                OnClientConnectionError?.Invoke(this, new ErrorEventArgs { ErrorMessage = e.Message });
                return;
            }
            writer = new StreamWriter(tcp.GetStream()) { AutoFlush = true };
            connection = tcp;
            new Thread(() => Read(tcp)) { IsBackground = true }.Start();
        }

        private void Read(TcpClient tcp)
        {
            OnClientConnected?.Invoke(this, EventArgs.Empty);
            try
            {
                var reader = new StreamReader(tcp.GetStream());
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    string[] fields = line.Split('\t');
                    if (fields[0] == "ACCEPTED")
                        OnMessageAcceptedForDelivery?.Invoke(this, new DeliveryEventArgs { Messageid = fields[1] });
                    else if (fields[0] == "RECEIVED")
                        OnMessageReceived?.Invoke(this, new DeliveryEventArgs { Senderaddress = fields[1], Messagedata = fields[2] });
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException)
            {
                // The connection was closed.
            }
            Interlocked.CompareExchange(ref connection, null, tcp);
            tcp.Close();
            OnClientDisconnected?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Submits a message and returns its id; acceptance arrives later as an event.</summary>
        public string sendMessageEx(string unused, string senderName, string content, string recipient, string country, object options)
        {
            string id = Guid.NewGuid().ToString();
            writer.WriteLine(String.Join("\t", "SEND", id, senderName, recipient, country, content));
            return id;
        }
    }
}
