using Assets.Code.Libaries.Generic;

namespace Assets.Code.GameLogic.UI.Settings
{
    /// <summary>
    /// Game rules of the local game: mode, difficulty, game speed, start size and level cap, kept in
    /// Gameplay.json.
    /// </summary>
    public class Gameplay : JsonMonoSingleton<Gameplay, Gameplay.B, Gameplay.S, Gameplay.I, Gameplay.F>
    {
        public enum B { StartFromTiny }
        public enum S { GameMode, Difficulty }
        public enum I { MaxLevel }
        public enum F { StartScale, Speed }

        /// <summary>
        /// None marks a spawn kept in every mode (Map), COMMON an object kept in every mode
        /// (ModeOnly).
        /// </summary>
        public enum Mode { None, COMMON, Deathmatch, Crab_madness, Golden_rush, Simulation }

        /// <summary>
        /// Compared by number too: 0 is the easiest, 7 and above the hardest.
        /// </summary>
        public enum Difficult { Kids = 0, Harmonic = 3, Normal = 5, Hard = 7 }

        /// <summary>
        /// Multiplier of the creatures' per-step forces, turns and chances.
        /// </summary>
        public static float Speed
        {
            get { return Instance[F.Speed]; }
        }

        public Mode GameMode
        {
            get { return EnumHelper.FromString<Mode>(this[S.GameMode]); }
            set { this[S.GameMode] = value.ToString(); }
        }

        public Difficult Difficulty
        {
            get { return EnumHelper.FromString<Difficult>(this[S.Difficulty]); }
            set { this[S.Difficulty] = value.ToString(); }
        }

        protected override void SetDefaults()
        {
            Default(S.GameMode, Mode.Deathmatch.ToString());
            Default(S.Difficulty, Difficult.Normal.ToString());
            Default(F.Speed, 1f);
            Default(B.StartFromTiny, false);
            Default(F.StartScale, 0.1f);
            Default(I.MaxLevel, 20);
        }
    }
}
