/*
 * Keeps the settings of a hosted server in four groups of values keyed by enums, with the defaults
 * given here. When the JsonMonoSingleton base wakes, it lays the saved file over these defaults.
 */
using Assets.Code.Libaries.Generic;

namespace Assets.Code.GameLogic.UI.Server
{
    /// <summary>
    /// Settings of a hosted server, kept in ServerSettings.json. The F values are slider positions
    /// from 0 to 1 that the game scales (MaxPlayers × 98 + 2 players, StartingPoints × 30 points,
    /// experience × (1 + 3 × ExperienceRate)).
    /// </summary>
    public class ServerSettings : JsonMonoSingleton<ServerSettings, ServerSettings.B, ServerSettings.S, ServerSettings.I, ServerSettings.F>
    {
        public enum B { AllowBots, AllowMisc, AllowPlayingHerbivore, EnableBosses, FriendlyFire, PowerHosting, UPnP }
        public enum S { Map, ServerName, WelcomeMessage }
        public enum I { TCP_PORT, UDP_PORT, UDP_STEAM_PORT }
        public enum F { ExperienceRate, FoodAmount, HebivoreAmount, MaxPlayers, PredatorAmount, StartingPoints }

        protected override void SetDefaults()
        {
            // "Alpha map" is one of the two names the host's BuildMap accepts.
            Default(S.Map, "Alpha map");
            Default(S.ServerName, "New server");
            Default(S.WelcomeMessage, "Welcome!");
            // Defaults to three consecutive ports: TCP, then UDP, then UDP for Steam.
            Default(I.TCP_PORT, 8767);
            Default(I.UDP_PORT, 8768);
            Default(I.UDP_STEAM_PORT, 8769);
            Default(B.AllowBots, true);
            Default(B.AllowMisc, true);
            Default(B.AllowPlayingHerbivore, true);
            Default(B.EnableBosses, true);
            Default(B.FriendlyFire, false);
            Default(B.PowerHosting, false);
            Default(B.UPnP, false);
            // With the scaling above, 0.1 gives 0.1 × 98 + 2 = 11.8 players.
            Default(F.MaxPlayers, 0.1f);
            Default(F.FoodAmount, 0.66f);
            Default(F.HebivoreAmount, 1f);
            Default(F.PredatorAmount, 1f);
            // At 0, a player gets no starting points and experience is multiplied by 1 + 3 × 0 =
            // 1.
            Default(F.StartingPoints, 0f);
            Default(F.ExperienceRate, 0f);
        }
    }
}
