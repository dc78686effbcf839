/*
 * Handles a client's request to spawn as a chosen creature, sent as a resource path. On the
 * server, Execute first retires any entity the client already controls, then on the frame callback
 * loads the prefab, charges its cost from the client's currency, spawns it through the map's
 * NpcGenerator and wires its events to packets for that client. The new entity becomes
 * client.Fish, and a SpawnResultPacket with its ID is queued as the reply.
 */
namespace Assets.Code.GameLogic.Net.Packets
{
    using Libaries.Generic;
    using NORTERIX;
    using UI.Settings;
    using Code.Maps;
    using Things.Referencing;
    using System;
    using UnityEngine;

    public class SpawnRequestPacket : PacketForServer
    {
        private string _reference;

        public SpawnRequestPacket()
        {
        }

        public SpawnRequestPacket(string reference)
        {
            _reference = reference;
        }

        protected override int GetOpCode()
        {
            return 5;
        }

        protected override void enSerialize(ByteStream bytestream)
        {
            bytestream.AddString(_reference);
        }

        protected override void deSerialize(ByteStream bytestream)
        {
            _reference = bytestream.GetString();
        }

        public override void Execute(Client client)
        {
            if (client.Fish != null)
            {
                LivingEntity currentFish = client.Fish;
                // client.Fish is cleared before the damage is applied, so the old entity's
                // TakeDamage and Death handlers, which check client.Fish == thing, send this
                // client no events for it.
                client.Fish = null;
                RunOnUnity.RunFrame(() =>
               {
                   currentFish.TakeDamage(10000, currentFish);
               });
            }

            RunOnUnity.RunFrame(() =>
            {
                // An empty reference, a missing prefab or a prefab without a LivingEntity ends the
                // request with no reply to the client.
                if (string.IsNullOrEmpty(_reference))
                {
                    return;
                }

                // Resources.Load takes paths without the extension, so a reference of
                // "Fish/A.prefab" loads "Fish/A".
                GameObject prefab = Resources.Load(_reference.Replace(".prefab", string.Empty)) as GameObject;
                if (prefab == null)
                {
                    return;
                }

                LivingEntity livingEntity = prefab.GetComponent<LivingEntity>();
                if (livingEntity == null)
                {
                    return;
                }

                // Example: with 100 currency and a cost of 30 the entity spawns and 70 remains;
                // with a cost of 120 nothing happens and no reply is sent.
                if (livingEntity.Cost <= client.Currency)
                {
                    client.Currency = client.Currency - livingEntity.Cost;

                    var thing = Map.Instance.GetComponent<NpcGenerator>().Spawn(livingEntity);
                    thing.IsContolledExternaly = true;
                    thing.IsNetworkPlayer = true;
                    // The starting scale comes from the gameplay StartScale setting when
                    // StartFromTiny is on, otherwise from the creature's MinSize.
                    if (Gameplay.Instance[Gameplay.B.StartFromTiny])
                    {
                        thing.Scale = Gameplay.Instance[Gameplay.F.StartScale];
                    }
                    else
                    {
                        thing.Scale = thing.MinSize;
                    }

                    thing.name = client.PlayerName;

                    thing.OnGrow += (f) =>
                    {
                        client.AddPacket(new EventPacket() { _event = EventPacket.Event.Grow, value = f });
                    };
                    thing.OnDealDamage += (t, f) =>
                    {
                        client.AddPacket(new EventPacket() { _event = EventPacket.Event.DealDamage, value = f, id = t.ID });
                    };
                    // Damage events are forwarded only while this entity is still the client's
                    // current one.
                    thing.OnTakeDamage += (f, t) =>
                    {
                        if (client.Fish == thing)
                            client.AddPacket(new EventPacket() { _event = EventPacket.Event.TakeDamage, value = f, id = t.ID });
                    };
                    thing.OnExperience += (f) =>
                    {
                        client.AddPacket(new EventPacket() { _event = EventPacket.Event.TakeExperience, value = f });
                    };
                    // Besides the event, death turns the interpolator off, sets RigidControll and
                    // clears client.Fish, so a later spawn request skips the retire step.
                    thing.OnDeath += () =>
                    {
                        if (client.Fish == thing)
                            client.AddPacket(new EventPacket() { _event = EventPacket.Event.Death });

                        thing.Interpolator.enabled = false;
                        thing.RigidControll = true;
                        client.Fish = null;
                    };
                    thing.OnLevel += (f) =>
                    {
                        client.AddPacket(new EventPacket() { _event = EventPacket.Event.NewLevel, value = f });
                    };
                    thing.OnStun += (f) =>
                    {
                        client.AddPacket(new EventPacket() { _event = EventPacket.Event.Stun, value = f });
                    };
                    // Rigid-control changes go out at once as a MyStatePacket carrying the current
                    // velocity, and the server's interpolator is switched to the opposite of the
                    // flag.
                    thing.OnRigidControllChange += (b) =>
                    {
                        client.AddPacket(new MyStatePacket { entityId = thing.ID, Velocity = thing.rigidbody.velocity, RigidControll = b });
                        thing.Interpolator.enabled = !b;
                        client.Send();
                    };
                    thing.rigidbody.isKinematic = true;

                    client.Fish = thing;
                    // The amount passed to OnCurrencyChanged is added to the client's balance,
                    // e.g. +5 raises 70 to 75.
                    client.Fish.OnCurrencyChanged += (i) =>
                    {
                        client.Currency = client.Currency + i;
                    };
                    client.Fish.Interpolator = client.Fish.gameObject.AddComponent<NetworkInterpolator>();

                    client.AddPacket(new SpawnResultPacket { id = thing.ID });
                }
            });
        }
    }
}
