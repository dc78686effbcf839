/*
 * Player-bound packet carrying one gameplay event about the local player, with a thing id and a
 * float value. It is written as a byte, a short and a 4-byte float and read back with unsigned
 * readers. Execution dispatches on the Unity thread to the PlayerController singleton and its
 * current entity. The packet does nothing if no controller exists when it arrives.
 */
using NORTERIX;
using Assets.Code.Maps;
using UnityEngine;

public class EventPacket:Assets.Code.GameLogic.Net.Packets.PacketForPlayer
{
    /// <summary>
    /// Values go on the wire as their byte position, so reordering or inserting members changes
    /// what old peers read.
    /// </summary>
    public enum Event
    {
        TakeDamage,
        Grow,
        TakeExperience,
        DealDamage,
        NewLevel,
        Stun,
        Death,
    }
    public int id;
    public Event _event;

    public float value { get; set; }

    protected override int GetOpCode()
    {
        return 30;
    }

    protected override void enSerialize(ByteStream bytestream)
    {
        bytestream.AddByte((int)_event);
        bytestream.AddShort(id);
        bytestream.AddFloat4B(value);
    }

    protected override void deSerialize(ByteStream bytestream)
    {
        // Unsigned reads mean the id covers 0 to 65535 on this side.
        _event = (Event)bytestream.GetUnsignedByte();
        id = bytestream.GetUnsignedShort();
        value = bytestream.GetFloat4B();
    }

    public override void Execute()
    {
        if (Assets.Code.PlayerController.Instance == null)
            return;

        RunOnUnity.RunFrame(() =>
        {
            switch (_event)
            {
                case Event.TakeDamage:
                    // The controller is told first, with the attacker looked up by id, then health
                    // drops, velocity halves and Slow is set to 0.3.
                    Assets.Code.PlayerController.Instance.TakeDamage(value, Map.Instance.Things[id] as Assets.Code.ActiveThing);
                    Assets.Code.PlayerController.Instance.CurrentLivingEntity.Health -= value;
                    Assets.Code.PlayerController.Instance.CurrentLivingEntity.rigidbody.velocity *= 0.5f;
                    Assets.Code.PlayerController.Instance.CurrentLivingEntity.Slow = 0.3f;
                    break;
                case Event.Grow:
                    Assets.Code.PlayerController.Instance.Grow(value);
                    break;
                case Event.TakeExperience:
                    if (Assets.Code.PlayerController.Instance.CurrentLivingEntity != null)
                        Assets.Code.PlayerController.Instance.CurrentLivingEntity.Experience += value;
                    break;
                case Event.DealDamage:
                    if (Assets.Code.PlayerController.Instance.CurrentLivingEntity != null)
                        Assets.Code.PlayerController.Instance.CurrentLivingEntity.OnDealDamage.Invoke(Map.Instance.Things[id] as Assets.Code.ActiveThing, value);
                    break;
                case Event.Stun:
                    Assets.Code.PlayerController.Instance.Stun(value);
                    break;
                case Event.NewLevel:
                    // The value is truncated, e.g. 4.0 becomes level 4.
                    Assets.Code.PlayerController.Instance.LevelUp((int)value);
                    break;
                case Event.Death:
                    // The interpolator is re-enabled before the controller component is destroyed,
                    // so the dead entity is again moved by network updates; only the component is
                    // destroyed, not its game object.
                    Assets.Code.PlayerController.Instance.CurrentLivingEntity.Interpolator.enabled = true;
                    GameObject.Destroy(Assets.Code.PlayerController.Instance);
                    break;
            }
        });
    }
}
