/*
 * Player-bound packet with a new currency total as one int. It is queued by the Client.Currency
 * setter and, on arrival, overwrites PlayerCurrency.Amount on the Unity thread.
 */
using NORTERIX;

namespace Assets.Code.GameLogic.Net.Packets
{
    public class CurrencyChange : PacketForPlayer
    {
        public int NewValue;
        public CurrencyChange(){}
        protected override int GetOpCode()
        {
            return 32;
        }

        protected override void enSerialize(ByteStream bytestream)
        {
            bytestream.AddInt(NewValue);
        }

        protected override void deSerialize(ByteStream bytestream)
        {
            NewValue = bytestream.GetInt();
        }

        public override void Execute()
        {
            RunOnUnity.RunFrame(() => PlayerCurrency.Amount = NewValue);
        }
    }
}
