namespace NORTERIX
{
    /// <summary>
    /// A UDP packet of a fixed Size in bytes; one datagram holds one or more of them back to back.
    /// </summary>
    public abstract class DatagramPacket
    {
        public abstract int Size { get; }
        public abstract void Serialize(ByteStream b);
        public abstract void Deserialize(ByteStream b);
        public abstract void Execute();
    }
}
