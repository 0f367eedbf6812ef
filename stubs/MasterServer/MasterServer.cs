// Replacement for the game's master server (the real one can't be had here): keeps the list of hosting games that MSPlugin registers and hands it to the menus that ask.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace MasterServer {
    public class Server {
        class Entry {
            public Socket Client;
            public string Ip;
            public string Fields;
        }

        readonly int port;
        readonly object sync = new object();
        readonly List<Entry> entries = new List<Entry>();
        readonly List<Socket> clients = new List<Socket>();
        TcpListener listener;

        public Server(int port) {
            this.port = port;
        }

        public void Start() {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(AcceptLoop) { IsBackground = true }.Start();
        }

        public void Stop() {
            listener.Stop();
            lock (sync) {
                foreach (Socket client in clients) {
                    client.Close();
                }
                clients.Clear();
                entries.Clear();
            }
        }

        void AcceptLoop() {
            while (true) {
                Socket client;
                try {
                    client = listener.AcceptSocket();
                } catch (Exception) {
                    return;
                }
                lock (sync) {
                    clients.Add(client);
                }
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        void Serve(Socket client) {
            string ip = ((IPEndPoint)client.RemoteEndPoint).Address.ToString();
            StringBuilder pending = new StringBuilder();
            Decoder decoder = Encoding.UTF8.GetDecoder();
            byte[] bytes = new byte[4096];
            char[] chars = new char[Encoding.UTF8.GetMaxCharCount(bytes.Length)];
            try {
                while (true) {
                    int read = client.Receive(bytes);
                    if (read == 0) {
                        break;
                    }
                    int count = decoder.GetChars(bytes, 0, read, chars, 0);
                    pending.Append(chars, 0, count);
                    string text = pending.ToString();
                    int end;
                    while ((end = text.IndexOf('|')) >= 0) {
                        Handle(client, ip, text.Substring(0, end));
                        text = text.Substring(end + 1);
                    }
                    pending.Clear().Append(text);
                }
            } catch (Exception) {
            } finally {
                lock (sync) {
                    entries.RemoveAll(e => e.Client == client);
                    clients.Remove(client);
                }
                client.Close();
            }
        }

        void Handle(Socket client, string ip, string message) {
            if (message.StartsWith("S@")) {
                lock (sync) {
                    Entry entry = entries.Find(e => e.Client == client);
                    if (entry == null) {
                        entry = new Entry { Client = client, Ip = ip };
                        entries.Add(entry);
                    }
                    entry.Fields = message.Substring(2);
                }
            } else if (message == "GS") {
                StringBuilder reply = new StringBuilder();
                lock (sync) {
                    foreach (Entry entry in entries) {
                        reply.Append("S@").Append(entry.Ip).Append('@').Append(entry.Fields).Append('|');
                    }
                }
                if (reply.Length == 0) {
                    reply.Append('|');
                }
                client.Send(Encoding.UTF8.GetBytes(reply.ToString()));
            }
        }

        public static void Main(string[] args) {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8889;
            Server server = new Server(port);
            server.Start();
            Console.WriteLine("Master server on 127.0.0.1:" + port);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
