/*
 * Two text encodings for numbers in the message stream. Base64Encoding stores six bits per
 * character, offset from 64, in a fixed width with the most significant bits first, so Encode(126,
 * 2) is "A~" and Decode reverses it. WireEncoding uses a variable width: the first character holds
 * the two lowest bits, a sign flag and the character count, and each further character holds six
 * more bits.
 */
using System;

namespace Dallatro.Messages
{
    internal static class Base64Encoding
    {
        internal static string Encode(int Value, int Length)
        {
            char[] Chars = new char[Length];

            for (int i = 0; i < Length; i++)
                Chars[i] = (char)(64 + ((Value >> (6 * (Length - 1 - i))) & 63));

            return new string(Chars);
        }

        internal static int Decode(byte[] Data, int Start, int Length)
        {
            int Value = 0;

            for (int i = 0; i < Length; i++)
                Value = (Value << 6) | (Data[Start + i] - 64);

            return Value;
        }
    }

    internal static class WireEncoding
    {
        internal static string EncodeInt32(int Value)
        {
            char[] Chars = new char[6];
            int Count = 1;
            int Abs = Math.Abs(Value);

            Chars[0] = (char)(64 + (Abs & 3));

            for (Abs >>= 2; Abs != 0; Abs >>= 6)
                Chars[Count++] = (char)(64 + (Abs & 63));

            // For the value 5, the low bits give 65 and the remaining bit gives one more
            // character, 'A'. Count 2 with no sign then turns the first character into 'Q', so the
            // result is "QA".
            Chars[0] = (char)(Chars[0] | (Count << 3) | (Value < 0 ? 4 : 0));
            return new string(Chars, 0, Count);
        }

        internal static int DecodeInt32(byte[] Data, ref int Position)
        {
            int First = Data[Position];
            int Count = (First >> 3) & 7;
            int Value = First & 3;
            int Shift = 2;

            for (int i = 1; i < Count; i++)
            {
                Value |= (Data[Position + i] & 63) << Shift;
                Shift += 6;
            }

            // A count of zero still advances by one byte, so decoding cannot stall.
            Position += Math.Max(Count, 1);
            return (First & 4) != 0 ? -Value : Value;
        }
    }
}
