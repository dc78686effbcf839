/*
 * Checks game start-up and saved state. Boot adds a Launcher to a new GameObject, then the tests
 * step frames and read the console text, PlayerPrefs and settings. Engine.Reset followed by
 * setting PlayerPrefs.Folder again plays a restart over the same saved data. The last two tests
 * write ByteStream encodings and read them back in the same order.
 */
using System.Collections;
using Assets.Code.GameLogic;
using Assets.Code.GameLogic.UI.Server;
using Assets.Code.GameLogic.UI.Settings;
using NORTERIX;
using UnityEngine;
using Xunit;
using Graphics = Assets.Code.GameLogic.UI.Settings.Graphics;

namespace Game.Tests
{
    public class StartTests : GameTest
    {
        static void Boot()
        {
            new GameObject("Launcher").AddComponent<Launcher>();
        }

        [Fact]
        public void StartReachesTheMenuAndTheRefusedLicenceShowsTheFatalDialogue()
        {
            // The cursor is hidden first, so the assert shows that the fatal dialogue makes it
            // visible.
            Cursor.visible = false;
            Boot();
            StepUntil(() => ConsoleText.Contains("You don't have rights to play this game"));
            Assert.True(Cursor.visible);

            int label = ConsoleText.IndexOf("[VersionLabel] early access - v. 0.4.2.0");
            Assert.True(label >= 0);
            // The version label must be logged before the refusal label.
            Assert.True(label < ConsoleText.IndexOf("[Label] You don't have rights to play this game"));
            StepUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Empty");
        }

        [Fact]
        public void MigrationsRunOnceAndPersist()
        {
            Boot();
            // Three frames give the Launcher time to run its migrations.
            Step(3);
            // Each migration leaves a flag set to 1 in PlayerPrefs.
            Assert.Equal(1, PlayerPrefs.GetInt("patch-4.11"));
            Assert.Equal(1, PlayerPrefs.GetInt("patch-5.0"));
            Assert.Equal(3, Graphics.Quality);
            Assert.Equal(KeyCode.E, (KeyCode)Assets.Code.UI.Settings.Controls.Instance.Get(Assets.Code.UI.Settings.Controls.Setting.Action2));
            Assert.Equal(Gameplay.Mode.Deathmatch, Gameplay.Instance.GameMode);

            // The player changes settings; a second start must not overwrite them again.
            Graphics.Quality = 1;
            Gameplay.Instance.GameMode = Gameplay.Mode.Golden_rush;
            // Reset clears the engine, and Folder must be set again so the second Boot reads the
            // same saved prefs.
            Engine.Reset();
            PlayerPrefs.Folder = Folder;
            Boot();
            Step(3);
            Assert.Equal(1, Graphics.Quality);
            Assert.Equal(Gameplay.Mode.Golden_rush, Gameplay.Instance.GameMode);
        }

        [Fact]
        public void ServerSettingsAreSavedAndReadBackWithDefaultsForTheRest()
        {
            ServerSettings.Instance[ServerSettings.S.ServerName] = "Reef";
            ServerSettings.Instance[ServerSettings.B.UPnP] = true;
            // The port is never changed, so it must come back as its default after the reset.
            int port = ServerSettings.Instance[ServerSettings.I.TCP_PORT];

            Engine.Reset();
            PlayerPrefs.Folder = Folder;
            Assert.Equal("Reef", ServerSettings.Instance[ServerSettings.S.ServerName]);
            Assert.True(ServerSettings.Instance[ServerSettings.B.UPnP]);
            Assert.Equal(port, ServerSettings.Instance[ServerSettings.I.TCP_PORT]);
        }

        [Fact]
        public void ByteStreamPairsRoundTrip()
        {
            var w = new ByteStream();
            // Each Add must be read by its matching Get in the same order. Here -5 and 250 are
            // read back signed and unsigned.
            w.AddByte(-5);
            w.AddByte(250);
            w.AddShort(-12345);
            w.AddShort(65535);
            w.AddInt(int.MinValue);
            w.AddLong(long.MaxValue);
            w.AddString("fish ∆");
            // A null string is read back as an empty string.
            w.AddString(null);
            // Four flags are read back with GetBitArray, like the BitArray that follows.
            w.AddFlag(true, false, true, true);
            w.AddBitArray(new BitArray(new[] { false, true, true }));
            w.AddFloat4B(-1.25e-3f);
            w.AddPosition12B(new Vector3(1e6f, -2.5f, 0.125f));

            var r = new ByteStream(w.ToArray(), 0, w.Length);
            Assert.Equal(-5, r.GetByte());
            Assert.Equal(250, r.GetUnsignedByte());
            Assert.Equal(-12345, r.GetShort());
            Assert.Equal(65535, r.GetUnsignedShort());
            Assert.Equal(int.MinValue, r.GetInt());
            Assert.Equal(long.MaxValue, r.GetLong());
            Assert.Equal("fish ∆", r.GetString());
            Assert.Equal(string.Empty, r.GetString());
            BitArray flags = r.GetBitArray();
            Assert.True(flags[0] && !flags[1] && flags[2] && flags[3]);
            BitArray bits = r.GetBitArray();
            Assert.True(!bits[0] && bits[1] && bits[2]);
            Assert.Equal(-1.25e-3f, r.GetFloat4B());
            Vector3 p = r.GetPosition12B();
            Assert.Equal(1e6f, p.x);
            Assert.Equal(-2.5f, p.y);
            Assert.Equal(0.125f, p.z);
            // Remaining at 0 shows each Get consumed exactly what its Add wrote.
            Assert.Equal(0, r.Remaining);
        }

        [Fact]
        public void ScaledEncodingsKeepTheirPrecisionAndClampToTheirRange()
        {
            var w = new ByteStream();
            // Each axis is scaled to the range ±255, with one step being 255/32767. A z of 300
            // lies outside that range and is clamped to 255.
            w.AddPosition6B(new Vector3(123.456f, -254.9f, 300f), 255f);
            // The unsigned form covers 0 to 360 in steps of 360/65535, so -10 is clamped to 0.
            w.AddPosition6UB(new Vector3(359.99f, 0.003f, -10f), 360f);
            w.AddFloat2B(3.14159f);
            w.AddFloat2B(1234.5f);
            // Sixteen bytes in total confirm the width of each encoding.
            Assert.Equal(6 + 6 + 2 + 2, w.Length);

            var r = new ByteStream(w.ToArray(), 0, w.Length);
            Vector3 p = r.GetPosition6B(255f);
            Assert.InRange(p.x, 123.456f - 255f / 32767f, 123.456f + 255f / 32767f);
            Assert.InRange(p.y, -254.9f - 255f / 32767f, -254.9f + 255f / 32767f);
            Assert.Equal(255f, p.z, 3);
            Vector3 u = r.GetPosition6UB(360f);
            Assert.InRange(u.x, 359.99f - 360f / 65535f, 359.99f + 360f / 65535f);
            Assert.InRange(u.y, 0f, 360f / 65535f);
            Assert.Equal(0f, u.z);
            // Float2B keeps about 1/2048 relative precision, for both the small and the large
            // value.
            Assert.InRange(r.GetFloat2B(), 3.14159f * (1 - 1f / 2048), 3.14159f * (1 + 1f / 2048));
            Assert.InRange(r.GetFloat2B(), 1234.5f * (1 - 1f / 2048), 1234.5f * (1 + 1f / 2048));
        }
    }
}
