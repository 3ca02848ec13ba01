// Plain stand-in for the SMS gateway, which cannot run here. It listens on 127.0.0.1:9500, prints
// each message a client submits (SEND) and answers ACCEPTED with its id; each console line
// "phone text" goes to every client as RECEIVED.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SMSGateway
{
    class Program
    {
        static readonly List<TcpClient> clients = new List<TcpClient>();

        static void Main()
        {
            var listener = new TcpListener(IPAddress.Loopback, 9500);
            listener.Start();
            Console.WriteLine("SMS gateway stand-in on 127.0.0.1:9500. Type \"phone text\" to receive an SMS.");
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    lock (clients) clients.Add(client);
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                int space = line.IndexOf(' ');
                if (space < 1)
                    continue;
                lock (clients)
                    foreach (TcpClient client in clients)
                        Write(client, "RECEIVED\t" + line.Substring(0, space) + "\t" + line.Substring(space + 1));
            }
        }

        static void Serve(TcpClient client)
        {
            try
            {
                var reader = new StreamReader(client.GetStream());
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    string[] fields = line.Split('\t');
                    if (fields.Length < 6 || fields[0] != "SEND")
                        continue;
                    Console.WriteLine("Message {0} to {1} ({2}) from {3}: {4}", fields[1], fields[3], fields[4], fields[2], fields[5]);
                    Write(client, "ACCEPTED\t" + fields[1]);
                }
            }
            catch (IOException)
            {
                // The client went away.
            }
            lock (clients) clients.Remove(client);
            client.Close();
        }

        static void Write(TcpClient client, string line)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(line + "\n");
            lock (client)
                client.GetStream().Write(bytes, 0, bytes.Length);
        }
    }
}
