/*
 * Encodes packet fields into a growable byte array and decodes them from a received buffer,
 * keeping a write end and a read position over the same array. Every Add* method reserves its
 * bytes through Write, which moves _end and grows the array, and every Get* method consumes bytes
 * through Read, which moves _position and refuses to pass _end. A reader must Get fields in
 * exactly the order and widths they were Added, because the bytes carry no field types or
 * boundaries.
 */
using System;
using System.Buffers.Binary;
using System.Collections;
using System.IO;
using System.Text;
using UnityEngine;

namespace NORTERIX
{
    /// <summary>
    /// Binary writer and reader, big-endian. Byte, short, int and long are written as their low
    /// 1, 2, 4 and 8 bytes; Get* reads them back signed, GetUnsigned* unsigned. Strings are a
    /// 2-byte length and UTF-8 bytes (null is sent as empty). Flags and bit arrays take one byte
    /// (at most 8 bits, bit i is flag i). Float4B is an IEEE single, Float2B an IEEE half
    /// (11 significant bits, up to 65504). Position6B stores each component in a signed short,
    /// clamped to [-range, range] in steps of range / 32767; Position6UB in an unsigned short,
    /// clamped to [0, range] in steps of range / 65535; Position12B as three singles.
    /// </summary>
    public class ByteStream
    {
        /// <summary>
        /// Bytes past _end are spare capacity and are not part of the stream.
        /// </summary>
        private byte[] _buffer;
        /// <summary>
        /// One past the last valid byte: writers append here and readers stop here.
        /// </summary>
        private int _end;
        /// <summary>
        /// Next byte to read; only Read moves it, and only the reading constructor starts it above
        /// zero.
        /// </summary>
        private int _position;

        public ByteStream()
        {
            _buffer = new byte[64];
        }

        /// <summary>
        /// Reads count bytes of buffer from offset on.
        /// </summary>
        public ByteStream(byte[] buffer, int offset, int count)
        {
            // The caller's array is kept by reference, so its contents must not change while this
            // stream reads them.
            _buffer = buffer;
            _position = offset;
            _end = offset + count;
        }

        /// <summary>
        /// Counts from index 0 of the array, so for a stream built over part of a buffer it equals
        /// offset plus count, not count.
        /// </summary>
        public int Length
        {
            get { return _end; }
        }

        public int Remaining
        {
            get { return _end - _position; }
        }

        public byte[] ToArray()
        {
            // Copies indices 0 to _end, which is the whole written stream for a stream made with
            // the empty constructor.
            byte[] bytes = new byte[_end];
            Buffer.BlockCopy(_buffer, 0, bytes, 0, _end);
            return bytes;
        }

        public void AddByte(int value)
        {
            // Only the low 8 bits are kept: 300 is written as 44.
            Write(1)[0] = (byte)value;
        }

        public void AddShort(int value)
        {
            BinaryPrimitives.WriteInt16BigEndian(Write(2), (short)value);
        }

        public void AddInt(int value)
        {
            BinaryPrimitives.WriteInt32BigEndian(Write(4), value);
        }

        public void AddLong(long value)
        {
            BinaryPrimitives.WriteInt64BigEndian(Write(8), value);
        }

        public void AddString(string value)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(value ?? string.Empty);
            // The length goes out as a short, and GetString reads it back unsigned; "abc" becomes
            // 00 03 61 62 63.
            AddShort(bytes.Length);
            bytes.CopyTo(Write(bytes.Length));
        }

        public void AddFlag(params bool[] flags)
        {
            AddBitArray(new BitArray(flags));
        }

        public void AddBitArray(BitArray bits)
        {
            int value = 0;
            for (int i = 0; i < bits.Length; i++)
            {
                if (bits[i])
                {
                    // Flags true, false, true give 1 | 4 = 5. The byte cast in AddByte keeps only
                    // bits 0 to 7.
                    value |= 1 << i;
                }
            }
            AddByte(value);
        }

        public void AddFloat2B(float value)
        {
            // The cast to Half rounds to 11 significant bits, and values above 65504 become
            // infinity.
            BinaryPrimitives.WriteHalfBigEndian(Write(2), (Half)value);
        }

        public void AddFloat4B(float value)
        {
            BinaryPrimitives.WriteSingleBigEndian(Write(4), value);
        }

        public void AddPosition6B(Vector3 v, float range)
        {
            // With range 100, x = 150 clamps to 1 and is written as 32767, which reads back as
            // 100; x = -40 gives round(-0.4 × 32767) = -13107.
            AddShort(Quantize(v.x, range, -1f, short.MaxValue));
            AddShort(Quantize(v.y, range, -1f, short.MaxValue));
            AddShort(Quantize(v.z, range, -1f, short.MaxValue));
        }

        public void AddPosition6UB(Vector3 v, float range)
        {
            // AddShort's short cast keeps values up to 65535 as the same two bytes, so
            // GetUnsignedShort restores them; negative components clamp to 0.
            AddShort(Quantize(v.x, range, 0f, ushort.MaxValue));
            AddShort(Quantize(v.y, range, 0f, ushort.MaxValue));
            AddShort(Quantize(v.z, range, 0f, ushort.MaxValue));
        }

        public void AddPosition12B(Vector3 v)
        {
            AddFloat4B(v.x);
            AddFloat4B(v.y);
            AddFloat4B(v.z);
        }

        public int GetByte()
        {
            // The sbyte cast sign-extends: byte 0xFF reads as -1 here but as 255 from
            // GetUnsignedByte.
            return (sbyte)Read(1)[0];
        }

        public int GetUnsignedByte()
        {
            return Read(1)[0];
        }

        public int GetShort()
        {
            return BinaryPrimitives.ReadInt16BigEndian(Read(2));
        }

        public int GetUnsignedShort()
        {
            return BinaryPrimitives.ReadUInt16BigEndian(Read(2));
        }

        public int GetInt()
        {
            return BinaryPrimitives.ReadInt32BigEndian(Read(4));
        }

        public long GetLong()
        {
            return BinaryPrimitives.ReadInt64BigEndian(Read(8));
        }

        public string GetString()
        {
            int length = GetUnsignedShort();
            return Encoding.UTF8.GetString(Read(length));
        }

        public BitArray GetBitArray()
        {
            // The BitArray has 8 bits, bit i taken from bit i of the byte, which matches
            // AddBitArray.
            return new BitArray(new byte[] { (byte)GetUnsignedByte() });
        }

        public float GetFloat2B()
        {
            return (float)BinaryPrimitives.ReadHalfBigEndian(Read(2));
        }

        public float GetFloat4B()
        {
            return BinaryPrimitives.ReadSingleBigEndian(Read(4));
        }

        public Vector3 GetPosition6B(float range)
        {
            // The reader must pass the same range the writer used, or every component is scaled
            // wrongly.
            float step = range / short.MaxValue;
            return new Vector3(GetShort() * step, GetShort() * step, GetShort() * step);
        }

        public Vector3 GetPosition6UB(float range)
        {
            float step = range / ushort.MaxValue;
            return new Vector3(GetUnsignedShort() * step, GetUnsignedShort() * step, GetUnsignedShort() * step);
        }

        public Vector3 GetPosition12B()
        {
            return new Vector3(GetFloat4B(), GetFloat4B(), GetFloat4B());
        }

        private static int Quantize(float value, float range, float min, int steps)
        {
            // Math.Round sends halves to the even integer, so 0.5 × 32767 = 16383.5 gives 16384.
            return (int)Math.Round(Math.Clamp(value / range, min, 1f) * steps);
        }

        private Span<byte> Write(int count)
        {
            if (_end + count > _buffer.Length)
            {
                // With capacity 64, _end at 60 and an 8-byte write, the array grows to max(128,
                // 68) = 128.
                Array.Resize(ref _buffer, Math.Max(_buffer.Length * 2, _end + count));
            }
            _end += count;
            // The span is taken after any resize, so it points into the current array.
            return _buffer.AsSpan(_end - count, count);
        }

        private ReadOnlySpan<byte> Read(int count)
        {
            if (count > Remaining)
            {
                // The throw comes before _position moves, so a failed read leaves the position
                // unchanged.
                throw new EndOfStreamException();
            }
            _position += count;
            return _buffer.AsSpan(_position - count, count);
        }
    }
}
