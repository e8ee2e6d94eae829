/*
 * Wraps one accepted socket. A background thread reads bytes, cuts them into framed client
 * messages and passes each one to this client's message handler, while other threads send replies
 * through SendMessage. Disconnect is the single teardown path; it can be reached from the reader,
 * from a failed send or from the manager, and its body runs only once.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Dallatro.HabboHotel.Users;
using Dallatro.Messages;
using Dallatro.Storage;

namespace Dallatro.HabboHotel.GameClients
{
    internal class GameClient
    {
        private readonly Socket Connection;
        private readonly GameClientMessageHandler MessageHandler;
        private Habbo Habbo;
        private int Disconnected;

        internal readonly string RemoteAddress;

        internal GameClient(Socket Connection)
        {
            this.Connection = Connection;
            // Read once while the socket is open; the stored string stays readable after
            // Disconnect closes the socket.
            RemoteAddress = ((IPEndPoint)Connection.RemoteEndPoint).Address.ToString();
            MessageHandler = new GameClientMessageHandler(this);
        }

        internal void StartConnection()
        {
            Thread Reader = new Thread(ReadLoop);
            Reader.IsBackground = true;
            Reader.Start();
        }

        private void ReadLoop()
        {
            // Buffer holds received bytes that no complete frame has consumed yet, and Chunk is
            // reused for each receive.
            byte[] Buffer = new byte[0];
            byte[] Chunk = new byte[4096];

            try
            {
                while (true)
                {
                    int Received = Connection.Receive(Chunk);

                    // Zero bytes means the peer closed the connection, so the loop ends and the
                    // client is disconnected.
                    if (Received <= 0)
                        break;

                    byte[] Joined = new byte[Buffer.Length + Received];
                    Array.Copy(Buffer, Joined, Buffer.Length);
                    Array.Copy(Chunk, 0, Joined, Buffer.Length, Received);
                    Buffer = Joined;

                    // A frame is a three-character base64 length, then a two-character message id,
                    // then the body; the length counts the id and the body. For the header "@@E"
                    // the length is 5, so the frame takes 8 bytes: the id comes from bytes 3 and 4
                    // and the body is 3 bytes.
                    while (Buffer.Length >= 5)
                    {
                        int Length = Base64Encoding.Decode(Buffer, 0, 3);

                        // An incomplete frame stays in Buffer until more bytes arrive.
                        if (Buffer.Length < 3 + Length)
                            break;

                        byte[] Body = new byte[Math.Max(Length - 2, 0)];
                        Array.Copy(Buffer, 5, Body, 0, Body.Length);
                        uint Id = (uint)Base64Encoding.Decode(Buffer, 3, 2);
                        // Drops the handled frame and keeps any following bytes for the next pass.
                        Buffer = Buffer[(3 + Length)..];

                        try
                        {
                            MessageHandler.HandleRequest(new ClientMessage(Id, Body));
                        }
                        catch (Exception e)
                        {
                            // A failing handler is logged and the loop continues, so one bad
                            // message does not close the connection.
                            Core.Logging.LogCriticalException("Error handling message " + Id + ": " + e);
                        }
                    }
                }
            }
            catch (Exception) { }

            // Socket errors end the loop quietly. This includes the error raised when Disconnect
            // closes the socket during Receive.
            Disconnect();
        }

        internal Habbo GetHabbo()
        {
            return Habbo;
        }

        internal void SetHabbo(Habbo Habbo)
        {
            this.Habbo = Habbo;
        }

        internal GameClientMessageHandler GetMessageHandler()
        {
            return MessageHandler;
        }

        internal void SendMessage(ServerMessage Message)
        {
            try
            {
                byte[] Data = Message.GetBytes();

                // Locks the socket so that messages sent at the same time from different threads
                // do not interleave.
                lock (Connection)
                {
                    Connection.Send(Data);
                }
            }
            catch (Exception)
            {
                // A failed send tears the connection down.
                Disconnect();
            }
        }

        internal void SendNotif(string Message)
        {
            SendNotif(Message, false);
        }

        internal void SendNotif(string Message, bool FromHotelManager)
        {
            // Message id 139 is used when FromHotelManager is true and 161 otherwise. SendNotif2
            // is the first case.
            ServerMessage Alert = new ServerMessage(FromHotelManager ? 139u : 161u);
            Alert.AppendStringWithBreak(Message);
            SendMessage(Alert);
        }

        internal void SendNotif2(string Message)
        {
            SendNotif(Message, true);
        }

        internal void SendMotd(string Message)
        {
            ServerMessage Motd = new ServerMessage(810);
            Motd.AppendInt32(1);
            Motd.AppendStringWithBreak(Message);
            SendMessage(Motd);
        }

        internal void Disconnect()
        {
            // Only the first caller proceeds. Later calls, such as the reader exiting after the
            // socket closes, return at once.
            if (Interlocked.Exchange(ref Disconnected, 1) == 1)
                return;

            try
            {
                if (Habbo != null)
                {
                    if (Habbo.CurrentRoom != null)
                        Habbo.CurrentRoom.RemoveUserFromRoom(this, false, false);

                    using (DatabaseClient dbClient = FonixEnvironment.GetDatabase().GetClient())
                    {
                        dbClient.AddParamWithValue("id", Habbo.Id);
                        dbClient.query("UPDATE users SET online = '0' WHERE id = @id");
                    }
                }
            }
            catch (Exception e)
            {
                Core.Logging.LogCriticalException("Error on disconnect: " + e);
            }

            // Runs outside the try, so the client leaves the manager's list even if the room or
            // database step failed.
            FonixEnvironment.GetGame().GetClientManager().RemoveClient(this);

            try
            {
                Connection.Shutdown(SocketShutdown.Both);
            }
            catch (Exception) { }

            Connection.Close();
        }
    }
}
