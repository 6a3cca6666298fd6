// Stand-in for Mirror (networking): working host-mode replacement. NetworkWriter / NetworkReader
// with a real byte encoding: little-endian fixed-size values, zig-zag LEB128 varints for packed
// integers, strings as (packed byte count + 1, 0 = null) followed by UTF-8 bytes. Reading past the
// end throws EndOfStreamException.
using System;
using System.IO;
using System.Text;
using UnityEngine;

namespace Mirror
{
    public class NetworkWriter
    {
        static readonly UTF8Encoding encoding = new UTF8Encoding(false, true);

        byte[] buffer = new byte[64];
        int position;
        int length;

        public byte[] ToArray()
        {
            byte[] data = new byte[length];
            Buffer.BlockCopy(buffer, 0, data, 0, length);
            return data;
        }

        void EnsureCapacity(int size)
        {
            if (size <= buffer.Length) return;
            int newSize = buffer.Length * 2;
            while (newSize < size) newSize *= 2;
            Array.Resize(ref buffer, newSize);
        }

        public void WriteByte(byte value)
        {
            EnsureCapacity(position + 1);
            buffer[position++] = value;
            if (length < position) length = position;
        }

        void WriteBytes(byte[] data, int count)
        {
            EnsureCapacity(position + count);
            Buffer.BlockCopy(data, 0, buffer, position, count);
            position += count;
            if (length < position) length = position;
        }

        public void WriteBoolean(bool value)
        {
            WriteByte((byte)(value ? 1 : 0));
        }

        public void WriteUInt32(uint value)
        {
            WriteByte((byte)value);
            WriteByte((byte)(value >> 8));
            WriteByte((byte)(value >> 16));
            WriteByte((byte)(value >> 24));
        }

        public void WriteInt32(int value)
        {
            WriteUInt32((uint)value);
        }

        public void WritePackedUInt32(uint value)
        {
            while (value >= 0x80)
            {
                WriteByte((byte)(value | 0x80));
                value >>= 7;
            }
            WriteByte((byte)value);
        }

        public void WritePackedInt32(int value)
        {
            // Zig-zag: small negative numbers stay short (-1 -> 1, 1 -> 2).
            WritePackedUInt32((uint)((value << 1) ^ (value >> 31)));
        }

        public void WriteSingle(float value)
        {
            WriteInt32(BitConverter.SingleToInt32Bits(value));
        }

        public void WriteString(string value)
        {
            if (value == null)
            {
                WritePackedUInt32(0);
                return;
            }
            // Unlike Mirror, which throws when a string's encoded size reaches
            // NetworkWriter.MaxStringLength, this stub writes strings of any length.
            byte[] bytes = encoding.GetBytes(value);
            WritePackedUInt32((uint)bytes.Length + 1);
            WriteBytes(bytes, bytes.Length);
        }

        public void WriteVector2(Vector2 value)
        {
            WriteSingle(value.x);
            WriteSingle(value.y);
        }

        public void WriteVector3(Vector3 value)
        {
            WriteSingle(value.x);
            WriteSingle(value.y);
            WriteSingle(value.z);
        }
    }

    public class NetworkReader
    {
        static readonly UTF8Encoding encoding = new UTF8Encoding(false, true);

        readonly byte[] buffer;

        public int Position;

        public NetworkReader(byte[] bytes)
        {
            buffer = bytes ?? throw new ArgumentNullException(nameof(bytes));
        }

        public int Length { get { return buffer.Length; } }

        void Require(int count)
        {
            if (Position < 0 || count > buffer.Length - Position)
                throw new EndOfStreamException("NetworkReader: cannot read " + count + " bytes at position " + Position + " of " + buffer.Length);
        }

        public byte ReadByte()
        {
            Require(1);
            return buffer[Position++];
        }

        public bool ReadBoolean()
        {
            return ReadByte() != 0;
        }

        public uint ReadUInt32()
        {
            Require(4);
            uint value = (uint)(buffer[Position]
                | buffer[Position + 1] << 8
                | buffer[Position + 2] << 16
                | buffer[Position + 3] << 24);
            Position += 4;
            return value;
        }

        public int ReadInt32()
        {
            return (int)ReadUInt32();
        }

        public uint ReadPackedUInt32()
        {
            uint value = 0;
            for (int shift = 0; shift < 35; shift += 7)
            {
                byte b = ReadByte();
                if (shift == 28 && b > 0x0F)
                    throw new InvalidDataException("NetworkReader: packed integer does not fit in 32 bits");
                value |= (uint)(b & 0x7F) << shift;
                if ((b & 0x80) == 0) return value;
            }
            throw new InvalidDataException("NetworkReader: packed integer is too long");
        }

        public int ReadPackedInt32()
        {
            uint value = ReadPackedUInt32();
            return (int)(value >> 1) ^ -(int)(value & 1);
        }

        public float ReadSingle()
        {
            return BitConverter.Int32BitsToSingle(ReadInt32());
        }

        public string ReadString()
        {
            uint size = ReadPackedUInt32();
            if (size == 0) return null;
            // Unlike Mirror, which throws for a string size at or above
            // NetworkWriter.MaxStringLength, this stub bounds the size only by the bytes left in
            // the buffer.
            uint count = size - 1;
            if (Position < 0 || Position > buffer.Length || count > (uint)(buffer.Length - Position))
                throw new EndOfStreamException("NetworkReader: string of " + count + " bytes is longer than the data left");
            string value = encoding.GetString(buffer, Position, (int)count);
            Position += (int)count;
            return value;
        }

        public Vector2 ReadVector2()
        {
            float x = ReadSingle();
            float y = ReadSingle();
            return new Vector2(x, y);
        }

        public Vector3 ReadVector3()
        {
            float x = ReadSingle();
            float y = ReadSingle();
            float z = ReadSingle();
            return new Vector3(x, y, z);
        }
    }
}
