namespace NORTERIX
{
    /// <summary>
    /// Runs the packets a ConnectionHandler receives.
    /// </summary>
    public abstract class PacketExecutor
    {
        public void ExecutePacket(BasePacket packet)
        {
            aExecutePacket(packet);
        }

        protected abstract void aExecutePacket(BasePacket packet);
    }
}
