/*
 * Reads values from one message body in order, advancing a shared position. Callers must pop
 * fields in the order they were sent.
 */
using System.Text;

namespace Dallatro.Messages
{
    internal class ClientMessage
    {
        internal readonly uint Id;
        private readonly byte[] Body;
        private int Pointer;

        internal ClientMessage(uint Id, byte[] Body)
        {
            this.Id = Id;
            this.Body = Body;
        }

        internal string PopFixedString()
        {
            // With fewer than two bytes left the result is an empty string. A length prefix that
            // runs past the end is cut to the remaining bytes.
            if (Pointer + 2 > Body.Length)
                return "";

            int Length = Base64Encoding.Decode(Body, Pointer, 2);
            Pointer += 2;

            if (Pointer + Length > Body.Length)
                Length = Body.Length - Pointer;

            string Value = Encoding.UTF8.GetString(Body, Pointer, Length);
            Pointer += Length;
            return Value;
        }

        internal int PopWiredInt32()
        {
            // An exhausted body yields 0 instead of throwing.
            if (Pointer >= Body.Length)
                return 0;

            return WireEncoding.DecodeInt32(Body, ref Pointer);
        }
    }
}
