/*
 * Carries the scoreboard rows to a client: for each player a name, fish, kd text, level, coins and
 * ping. Execute hands the whole received packet to the MultiplayerTable singleton on the frame
 * callback.
 */
using Assets.Code.GameLogic.UI.Dialogues;
using System.Collections.Generic;
using Assets.Code.Generic;
using Assets.Code.GameLogic.Net.Packets;

public class PlayerTablePacket : PacketForPlayer
{
    public List<PlayerState> States = new List<PlayerState>();

    public PlayerTablePacket()
    {
    }

    protected override int GetOpCode()
    {
        return 99;
    }

    protected override void enSerialize(NORTERIX.ByteStream b)
    {
        // The row count goes first as a short, then each row's six fields in a fixed order that
        // deSerialize mirrors.
        b.AddShort(States.Count);
        for (int i = 0; i < States.Count; i++)
        {
            var state = States[i];
            b.AddString(state.name);
            b.AddString(state.fish);
            b.AddString(state.kd);
            b.AddInt(state.level);
            b.AddInt(state.coins);
            b.AddInt(state.ping);
        }
    }

    protected override void deSerialize(NORTERIX.ByteStream b)
    {
        // A new list replaces any existing rows, so a packet object reused for reading never keeps
        // old entries.
        States = new List<PlayerState>();
        var count = b.GetShort();
        for (int i = 0; i < count; i++)
        {
            PlayerState state = new PlayerState();
            state.name = b.GetString();
            state.fish = b.GetString();
            state.kd = b.GetString();
            state.level = b.GetInt();
            state.coins = b.GetInt();
            state.ping = b.GetInt();

            States.Add(state);
        }
    }

    public override void Execute()
    {
        RunOnUnity.RunFrame(() =>
        {
            Monosingleton<MultiplayerTable>.Instance.Packet = this;
        });
    }

    /// <summary>
    /// One scoreboard row; kd is carried as a string, not a number.
    /// </summary>
    public struct PlayerState
    {
        public string name;
        public string fish;
        public string kd;
        public int level;
        public int coins;
        public int ping;
    }
}
