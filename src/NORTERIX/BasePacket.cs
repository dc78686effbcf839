namespace NORTERIX
{
    /// <summary>
    /// A TCP packet. On the wire it is its opcode byte followed by what enSerialize writes.
    /// </summary>
    public abstract class BasePacket
    {
        public int OpCode
        {
            get { return GetOpCode(); }
        }

        public void Serialize(ByteStream bytestream)
        {
            enSerialize(bytestream);
        }

        public void Deserialize(ByteStream bytestream)
        {
            deSerialize(bytestream);
        }

        protected abstract int GetOpCode();
        protected abstract void enSerialize(ByteStream bytestream);
        protected abstract void deSerialize(ByteStream bytestream);
    }
}
