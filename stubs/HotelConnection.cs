// Stand-in for the game client, which can't be had: speaks the hotel protocol over TCP.
// Shared by the console program (Program.cs) and the xunit tests.
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Dallatro.StandIn
{
    public class HotelConnection : IDisposable
    {
        public class Packet
        {
            public int Id;
            public string Body;
        }

        public bool AnswerRoomReady = true;
        public Action<Packet> OnPacket;

        private readonly TcpClient client;
        private readonly NetworkStream stream;
        private readonly List<Packet> packets = new List<Packet>();
        private readonly object sendLock = new object();
        private volatile bool closed;

        public HotelConnection(string host, int port)
        {
            client = new TcpClient(host, port);
            client.NoDelay = true;
            stream = client.GetStream();
            Thread reader = new Thread(ReadLoop);
            reader.IsBackground = true;
            reader.Start();
        }

        public bool Closed => closed;

        private void ReadLoop()
        {
            List<byte> current = new List<byte>();
            byte[] buffer = new byte[8192];
            try
            {
                int count;
                while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    for (int i = 0; i < count; i++)
                    {
                        if (buffer[i] != 1)
                        {
                            current.Add(buffer[i]);
                            continue;
                        }
                        string text = Encoding.UTF8.GetString(current.ToArray());
                        current.Clear();
                        if (text.Length >= 2)
                        {
                            Receive(text);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            lock (packets)
            {
                closed = true;
                Monitor.PulseAll(packets);
            }
        }

        private void Receive(string text)
        {
            Packet packet = new Packet();
            packet.Id = ((text[0] - 64) & 63) << 6 | ((text[1] - 64) & 63);
            packet.Body = text.Substring(2);
            if (AnswerRoomReady && packet.Id == 69)
            {
                Send(390);
            }
            OnPacket?.Invoke(packet);
            lock (packets)
            {
                packets.Add(packet);
                Monitor.PulseAll(packets);
            }
        }

        public void Send(int id, params object[] args)
        {
            StringBuilder message = new StringBuilder(EncodeB64(id, 2));
            foreach (object arg in args)
            {
                if (arg is int)
                {
                    message.Append(EncodeVL64((int)arg));
                }
                else
                {
                    string text = (string)arg;
                    message.Append(EncodeB64(Encoding.UTF8.GetByteCount(text), 2)).Append(text);
                }
            }
            byte[] payload = Encoding.UTF8.GetBytes(message.ToString());
            byte[] header = Encoding.ASCII.GetBytes(EncodeB64(payload.Length, 3));
            lock (sendLock)
            {
                stream.Write(header, 0, header.Length);
                stream.Write(payload, 0, payload.Length);
            }
        }

        public Packet WaitFor(int id, int timeoutMs = 5000)
        {
            DateTime deadline = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            lock (packets)
            {
                while (true)
                {
                    int index = packets.FindIndex(p => p.Id == id);
                    if (index >= 0)
                    {
                        Packet packet = packets[index];
                        packets.RemoveAt(index);
                        return packet;
                    }
                    int left = (int)(deadline - DateTime.UtcNow).TotalMilliseconds;
                    if (closed || left <= 0)
                    {
                        return null;
                    }
                    Monitor.Wait(packets, left);
                }
            }
        }

        public List<Packet> All(int id)
        {
            lock (packets)
            {
                return packets.FindAll(p => p.Id == id);
            }
        }

        public void Clear()
        {
            lock (packets)
            {
                packets.Clear();
            }
        }

        public bool WaitClosed(int timeoutMs = 5000)
        {
            DateTime deadline = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            lock (packets)
            {
                while (!closed)
                {
                    int left = (int)(deadline - DateTime.UtcNow).TotalMilliseconds;
                    if (left <= 0)
                    {
                        return false;
                    }
                    Monitor.Wait(packets, left);
                }
                return true;
            }
        }

        public static string EncodeB64(int value, int length)
        {
            char[] chars = new char[length];
            for (int i = 0; i < length; i++)
            {
                chars[i] = (char)(64 + ((value >> (6 * (length - 1 - i))) & 63));
            }
            return new string(chars);
        }

        public static string EncodeVL64(int n)
        {
            long rest = Math.Abs((long)n);
            StringBuilder tail = new StringBuilder();
            int first = (int)(rest & 3);
            rest >>= 2;
            while (rest > 0)
            {
                tail.Append((char)(64 + (rest & 63)));
                rest >>= 6;
            }
            return (char)(64 + first + (n < 0 ? 4 : 0) + 8 * (tail.Length + 1)) + tail.ToString();
        }

        public static int DecodeVL64(string s, ref int pos)
        {
            int b0 = s[pos++];
            int count = (b0 >> 3) & 7;
            int value = b0 & 3;
            int shift = 2;
            for (int i = 1; i < count; i++)
            {
                value |= (s[pos++] & 63) << shift;
                shift += 6;
            }
            return (b0 & 4) != 0 ? -value : value;
        }

        public static string ReadString(string body, ref int pos)
        {
            int end = body.IndexOf('\u0002', pos);
            if (end < 0)
            {
                end = body.Length;
            }
            string text = body.Substring(pos, end - pos);
            pos = Math.Min(end + 1, body.Length);
            return text;
        }

        public void Dispose()
        {
            client.Close();
        }
    }
}
