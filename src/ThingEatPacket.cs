/*
 * Tells clients that one entity ate another, giving both IDs as shorts; Execute plays the eat
 * animation as a coroutine on the Map.
 */
using Assets.Code;
using Assets.Code.GameLogic.Net.Packets;
using Assets.Code.Maps;
using NORTERIX;

public class ThingEatPacket : PacketForPlayer
{
    public int eaterID;
    public int eatenID;
    public ThingEatPacket()
    {

    }
    public ThingEatPacket(LivingEntity thing, ActiveThing eaten)
    {
        this.eaterID = thing.ID;
        this.eatenID = eaten.ID;
    }
    protected override int GetOpCode()
    {
        return 27;
    }
    protected override void enSerialize(ByteStream bytestream)
    {
        bytestream.AddShort(this.eaterID);
        bytestream.AddShort(this.eatenID);
    }
    protected override void deSerialize(ByteStream bytestream)
    {
        this.eaterID = bytestream.GetShort();
        this.eatenID = bytestream.GetShort();
    }
    public override void Execute()
    {
        RunOnUnity.RunFrame(delegate ()
        {
            if (Map.Instance == null)
            {
                return;
            }
            LivingEntity livingEntity = Map.Instance.Things[this.eaterID] as LivingEntity;
            ActiveThing activeThing = Map.Instance.Things[this.eatenID] as ActiveThing;
            // If either ID does not resolve to the expected type, the event is dropped without
            // asking the server for the entity, unlike ThingActionPacket.
            if (livingEntity == null || activeThing == null)
            {
                return;
            }
            // The coroutine runs on the Map's MonoBehaviour, so the Map object must stay active
            // for the animation to finish.
            Map.Instance.StartCoroutine(LivingEntity.EatAnimation(activeThing, livingEntity));
        });
    }
}
