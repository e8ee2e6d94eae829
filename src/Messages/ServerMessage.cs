/*
 * Builds an outgoing packet in memory. Init fixes the id and starts an empty body, the Append
 * methods add fields in the order they are called, and GetBytes frames the result as UTF-8.
 */
using System.Text;

namespace Dallatro.Messages
{
    internal class ServerMessage
    {
        private uint MessageId;
        private StringBuilder Body;

        internal ServerMessage(uint Id)
        {
            Init(Id);
        }

        internal uint Id
        {
            get { return MessageId; }
        }

        internal void Init(uint Id)
        {
            MessageId = Id;
            Body = new StringBuilder();
        }

        internal void AppendInt32(int Value)
        {
            Body.Append(WireEncoding.EncodeInt32(Value));
        }

        internal void AppendUInt(uint Value)
        {
            AppendInt32((int)Value);
        }

        internal void AppendBoolean(bool Value)
        {
            AppendInt32(Value ? 1 : 0);
        }

        internal void AppendStringWithBreak(string Value)
        {
            Body.Append(Value);
            // Character 2 closes each string field.
            Body.Append((char)2);
        }

        internal byte[] GetBytes()
        {
            // The frame is the id encoded by Base64Encoding.Encode at width 2, then the body, then
            // character 1 as the end marker.
            return Encoding.UTF8.GetBytes(Base64Encoding.Encode((int)MessageId, 2) + Body.ToString() + (char)1);
        }
    }
}
