/*
 * Drives menus, dialogues, settings, chat, spectating, achievements and audio through the GameTest
 * harness, one xUnit fact per behaviour. Each fact builds only the objects it needs with Make,
 * Build and Fill, or loads the River map through LoadMap, then advances the engine with Step or
 * StepUntil. It then checks scene state, static flags or the console text that tk2d text meshes
 * and logs write. Build and Fill work together: Fill is passed as Build's setup so private fields
 * are filled while the object is still inactive. Facts that call Engine.Reset part way through
 * read persisted settings back afterwards.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Text.RegularExpressions;
using Assets.Code;
using Assets.Code.GameLogic;
using Assets.Code.GameLogic.Audio;
using Assets.Code.GameLogic.Maps;
using Assets.Code.GameLogic.Net;
using Assets.Code.GameLogic.Net.Packets;
using Assets.Code.GameLogic.Things.Actions;
using Assets.Code.GameLogic.Things.Crabs;
using Assets.Code.GameLogic.Things.Octopuses;
using Assets.Code.GameLogic.UI;
using Assets.Code.GameLogic.UI.Dialogues;
using Assets.Code.GameLogic.UI.Dialogues.Chat;
using Assets.Code.GameLogic.UI.Dialogues.ServerSelect;
using Assets.Code.GameLogic.UI.Extensions;
using Assets.Code.GameLogic.UI.Server;
using Assets.Code.GameLogic.UI.Settings;
using Assets.Code.Maps;
using Assets.Code.Things.Extensions;
using Assets.Code.UI;
using Assets.Code.UI.Extensions;
using Assets.Code.UI.Settings;
using Code.Core.Client.UI.Scripts;
using NORTERIX;
using Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Achievement = SteamStatsAndAchievements.Achievement;
using Button = Assets.Code.UI.Button;
using Graphics = Assets.Code.GameLogic.UI.Settings.Graphics;
using ImageEffects = UnityStandardAssets.ImageEffects;

namespace Game.Tests
{
    /// <summary>
    /// Menus, dialogues, settings, chat, spectating, achievements and audio, clicked through their
    /// tk2d items as a player would.
    /// </summary>
    public class MenuTests : GameTest
    {
        /// <summary> An object holding T, set up while inactive so that Awake sees the fields, then activated. </summary>
        static T Build<T>(string name, System.Action<T> setup = null, GameObject parent = null) where T : Component
        {
            // The object is created inactive, so AddComponent does not run Awake yet and the setup
            // callback can still fill in fields first.
            var script = Make(name, parent, false).AddComponent<T>();
            // With no setup the component keeps the defaults it was declared with.
            setup?.Invoke(script);
            // Activation runs Awake and OnEnable with the fields already set; a component whose
            // own object is a parent of later children still sees only what setup added.
            script.gameObject.SetActive(true);
            return script;
        }

        /// <summary> Gives each private text, icon and transform field of the script a child holding one. </summary>
        static void Fill(MonoBehaviour script)
        {
            // Only instance non-public fields are returned, so public fields, static fields and
            // private fields declared on a base class are not filled.
            foreach (var field in script.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
            {
                var type = field.FieldType;
                // Any other field type, such as a private GameObject or number, is left at its
                // default.
                if (type == typeof(tk2dTextMesh) || type == typeof(Icon) || type == typeof(Transform))
                {
                    // The child takes the field's name, which is why the console shows the text as
                    // "[_speed] 2m/s" in FishDescriptionShowsTheStatsOfTheChosenFish.
                    var child = Make(field.Name, script.gameObject);
                    // Transform is tested first and gets the child's own transform; Icon gets a
                    // new Icon component; anything left by the filter above must be tk2dTextMesh.
                    field.SetValue(script, type == typeof(Transform) ? child.transform : type == typeof(Icon) ? child.AddComponent<Icon>() : child.AddComponent<tk2dTextMesh>());
                }
            }
        }

        // ---- dialogues ----
        [Fact]
        public void WaitAndOkDialoguesScaleInOutliveTheSceneAndCloseAllRunsTheirOnClose()
        {
            // Counts OnClose calls from both dialogues: 0 while they stay open, 2 once CloseAll
            // has run and a frame has passed.
            int closed = 0;
            // The wait dialogue is reached only through this handler; CloseAll must find it by
            // itself.
            Dialogue.ShowWait("Connecting...").OnClose = () => closed++;
            var ok = Dialogue.ShowOk("Server refused");
            ok.OnClose = () => closed++;
            Step();
            // One frame after showing, the dialogue is halfway through scaling in; twenty frames
            // later it is at full size.
            Assert.Equal(Vector3.one / 2, ok.transform.localScale);
            // Loading another scene must not destroy the dialogues: ok is still used afterwards
            // and neither OnClose has fired.
            SceneManager.LoadScene("Empty");
            Step(20);
            Assert.Equal(Vector3.one, ok.transform.localScale);
            // The message was written into the dialogue's text mesh named Label.
            Assert.Contains("[Label] Server refused", ConsoleText);
            Assert.Equal(0, closed);
            Dialogue.CloseAll();
            // The objects are destroyed at the end of the frame, so the count and the search wait
            // for one Step.
            Step();
            Assert.Equal(2, closed);
            Assert.Null(Object.FindObjectOfType<Dialogue>());
        }

        [Fact]
        public void InputDialogueHandsTheTypedLineToItsCallbackOnEnter()
        {
            string typed = null;
            // The callback only stores the line; the dialogue itself must be destroyed after
            // calling it.
            var dialogue = InputDialogue.Popup("Server address", s => typed = s);
            // Text is set directly rather than typed, and a frame passes before Return so the
            // dialogue sees it.
            dialogue.input.Text = "127.0.0.1";
            Step();
            Press(KeyCode.Return);
            Step();
            Assert.Equal("127.0.0.1", typed);
            // Unity's overloaded == reports a destroyed object as null; Assert.Null checks the
            // plain reference and would fail here.
            Assert.True(dialogue == null);
        }

        [Fact]
        public void NotifyDialogueReplacesThePreviousOneAndClosesItself()
        {
            // Both notices are shown in the same frame; the second must replace the first.
            var first = NotifyDialogue.ShowNotify("You don't have enough experience.");
            var second = NotifyDialogue.ShowNotify("Still not enough.");
            // By frame 70 the first is gone and the second still lives; by frame 80 the second has
            // closed itself, so its lifetime ends between those two frames.
            Step(70);
            Assert.True(first == null && second != null);
            Step(10);
            Assert.True(second == null);
        }

        [Fact]
        public void TutorialDialogueClosesOnSpaceAndRestoresTheTimeScale()
        {
            bool closed = false;
            TutorialDialogue.ShowTutorial("Swimming", "Hold [W] to swim.").OnClose = () => closed = true;
            Step();
            // Pausing after the dialogue has shown checks that closing restores the scale to 1
            // rather than keeping a value saved when it opened.
            Time.timeScale = 0f;
            Press(KeyCode.Space);
            Step();
            Assert.True(closed);
            Assert.Equal(1f, Time.timeScale);
            Assert.Contains("[Title] Swimming", ConsoleText);
        }

        [Fact]
        public void LinkButtonOpensItsUrl()
        {
            // Passing a method name makes Click add a child tk2dUIItem that sends OnClick to the
            // link object.
            Click(Build<LinkButton>("Link", l => l.url = "https://example.org/news"), "OnClick");
            // The console records the URL that would have been opened.
            Assert.Contains("OpenURL: https://example.org/news", ConsoleText);
        }

        // ---- menus and buttons ----
        [Fact]
        public void OpenMainMenuUnpausesAndLoadsTheMenuThroughTheLoadingScreen()
        {
            // Starting from 0 proves OpenMainMenu sets the scale back to 1 immediately, before any
            // frame passes.
            Time.timeScale = 0f;
            Click(Make("Misc").AddComponent<MiscButton>(), "OpenMainMenu");
            Assert.Equal(1f, Time.timeScale);
            // The menu appears only after frames pass, and the loading screen is still present at
            // that moment.
            StepUntil(() => Object.FindObjectOfType<MainMenu>() != null);
            Assert.NotNull(Object.FindObjectOfType<LoadingScreen>());
        }

        [Fact]
        public void MainMenuStepsAsideWhileTheMiddlePanelIsOpenAndShowsTheSteamPlayerCount()
        {
            // PlayersIngame writes the player count into the text mesh on the same object, read
            // later as "[Players] 1 players online".
            Build<tk2dTextMesh>("Players", t => t.gameObject.AddComponent<PlayersIngame>());
            // The panel starts hidden; each click of the Play button turns it.
            var panel = Make("Panel", null, false);
            var button = Build<Button>("Play", b => b.Panel = panel);
            var popup = Build<EarlyAccessPopup>("EarlyAccess", p => p.gameObject.AddComponent<EarlyAccessNote>());
            var content = Build<DefaultContent>("Content", c => { c.SinglePlayer = Make("Single", c.gameObject); c.MultiPlayer = Make("Multi", c.gameObject); });
            var image = Build<MainMenuImage>("Images", i => { i.Dark = Color.black; i.Light = Color.white; });
            var sprites = new[] { Make("A", image.gameObject).AddComponent<SpriteRenderer>(), Make("B", image.gameObject).AddComponent<SpriteRenderer>() };
            Step();
            // At start the single-player content is shown and the multi-player content hidden.
            Assert.True(content.SinglePlayer.activeSelf && !content.MultiPlayer.activeSelf);
            Click(button);
            // Sixty frames after opening the panel, the popup and content are scaled to zero, the
            // first sprite is tinted Dark and only the first sprite is opaque.
            Step(60);
            Assert.Equal(Vector3.zero, popup.transform.localScale);
            Assert.Equal(Vector3.zero, content.transform.localScale);
            Assert.True(sprites[0].color.r < 0.01f);
            Assert.Equal(new[] { 1f, 0f }, sprites.Select(s => s.color.a));
            Assert.Contains("[Players] 1 players online", ConsoleText);
            Click(button);
            // After the second click, 330 frames bring everything back: full scale, the Light tint
            // and only the second sprite opaque.
            Step(330);
            Assert.Equal(Vector3.one, popup.transform.localScale);
            Assert.Equal(Vector3.one, content.transform.localScale);
            Assert.True(sprites[0].color.r > 0.99f);
            Assert.Equal(new[] { 0f, 1f }, sprites.Select(s => s.color.a));
        }

        [Fact]
        public void TabOpensItsChildAndClosesThePreviousOne()
        {
            // The first tab's page starts active and the second's inactive, so the first counts as
            // opened once it has started.
            var first = Build<Tab>("Fish", t => t.Child = Make("FishPage"));
            var second = Build<Tab>("Video", t => t.Child = Make("VideoPage", null, false));
            Step();
            Assert.Same(first, Tab.CurrentlyOpened);
            // The switch takes effect inside the click, with no frame stepped.
            Click(second);
            Assert.False(first.Child.activeSelf);
            Assert.True(second.Child.activeSelf);
        }

        [Fact]
        public void ServerDialoguesHighlightTheChosenRowAndCycleTheServerMap()
        {
            var misc = Make("Misc").AddComponent<MiscButton>();
            // Opening the server list gives one row from its prefab; the clone below supplies a
            // second row to choose between.
            Click(misc, "OpenOnlineServerList");
            var list = Object.FindObjectOfType<ServerList>();
            var first = list.GetComponentInChildren<ServerSelectItem>();
            var second = Object.Instantiate(first.gameObject).GetComponent<ServerSelectItem>();
            // An unknown map name is stored before the creator dialogue opens; by the time the
            // rows are clicked it has been replaced by Alpha map.
            ServerSettings.Instance[ServerSettings.S.Map] = "Unknown map";
            Click(misc, "OpenServerCreator");
            var map = Object.FindObjectOfType<MapChangeButton>();
            Step();
            Click(first);
            Click(second);
            Assert.Same(second, list.Selected);
            // Only the last of the two clicked rows keeps the Highlight colour; the earlier one
            // goes back to Normal.
            Assert.Equal(new[] { list.Normal, list.Highlight }, new[] { first.Background.color, second.Background.color });
            Assert.Equal("Alpha map", ServerSettings.Instance[ServerSettings.S.Map]);
            // Each click moves the map setting on: Alpha to River, then back to Alpha, which the
            // button's text mesh also shows.
            Click(map);
            Assert.Equal("River map", ServerSettings.Instance[ServerSettings.S.Map]);
            Click(map);
            Assert.Equal("Alpha map", map.GetComponent<tk2dTextMesh>().text);
        }

        [Fact]
        public void BackToMenuDropsTheGameCameraAndGivesTheUICameraTheListener()
        {
            // The camera is captured first because, once it is destroyed, Instance can no longer
            // be compared with it.
            var camera = InGameCamera.Instance;
            Click(Make("Back").AddComponent<BackToMenu>(), "Click");
            Step();
            // Unity's == treats the destroyed camera as null.
            Assert.True(camera == null);
            Assert.NotNull(UICamera.Instance.GetComponent<AudioListener>());
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void ResumeButtonAndEscapeTurnThePlaytimeMenu()
        {
            // The page starts hidden under the playtime menu, and STATE is false after Start.
            var page = Make("Page", Build<PlaytimeMenu>("Menu").gameObject, false);
            Step();
            Assert.False(PlaytimeMenu.STATE);
            // Resume sets STATE to true, hides the page and hides the cursor, all within the
            // click.
            Click(Make("Resume").AddComponent<ResumeButton>(), "Resume");
            Assert.True(PlaytimeMenu.STATE);
            Assert.False(page.activeSelf || Cursor.visible);
            // Escape turns the menu the other way: STATE false, page and cursor shown.
            Press(KeyCode.Escape);
            Assert.False(PlaytimeMenu.STATE);
            Assert.True(page.activeSelf && Cursor.visible);
        }

        [Fact]
        public void NewGameLoadsTheChosenMapThroughTheLoadingScreen()
        {
            // The listener is added here so the wait below can tell when loading the map has taken
            // it away from the UI camera.
            UICamera.Instance.gameObject.AddComponent<AudioListener>();
            var tiles = new[] { "River map", "Alpha map", "Cave map" }.Select(scene => Build<SinglePlayerMapSelect>(scene, tile =>
            {
                tile.gameObject.AddComponent<tk2dUIItem>();
                tile.SceneName = scene;
                // River is the default choice, and Cave cannot be started until the tutorial is
                // done, so only Cave's Lock shows after Start.
                tile.IsDefault = scene == "River map";
                tile.CannotBeStartedWithoutTut = scene == "Cave map";
                tile.Lock = Make("Lock", tile.gameObject);
                tile.Selected = Make("Selected", tile.gameObject).AddComponent<SpriteRenderer>();
                tile.Unselected = Make("Unselected", tile.gameObject).AddComponent<SpriteRenderer>();
            })).ToArray();
            Step();
            Assert.Equal("River map", NewGameClick.SinglePlayerScenename);
            Assert.Equal(new[] { false, false, true }, tiles.Select(t => t.Lock.activeSelf));
            // The map locked until the tutorial is done takes no click.
            Click(tiles[2]);
            Assert.Equal("River map", NewGameClick.SinglePlayerScenename);
            Click(tiles[1]);
            // A frame passes before checking so the tiles update their Selected sprites; only the
            // Alpha tile's is shown.
            Step();
            Assert.Equal(new[] { false, true, false }, tiles.Select(t => t.Selected.gameObject.activeSelf));
            Click(Make("NewGame").AddComponent<NewGameClick>(), "StartGame");
            // Loading goes through the loading screen, so the test waits until that screen is gone
            // and the UI camera has lost its listener.
            StepUntil(() => Object.FindObjectOfType<LoadingScreen>() == null && UICamera.Instance.GetComponent<AudioListener>() == null);
            Assert.Equal("Alpha map", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void RequiresAchievementLocksTheFishInThePicker()
        {
            // The component is added to the prefab that Resources returns, before the map loads,
            // so the picker builds its Goldfish button from the changed prefab.
            var fish = Fish("Goldfish");
            fish.gameObject.AddComponent<RequiresAchievement>().Achievement = Achievement.ACH_CONQUEROR_CRAB;
            LoadMap();
            var filter = Object.FindObjectOfType<FishSelectFilterButton>();
            Click(filter);
            Step();
            // GetComponentsInChildren with true includes inactive buttons; Single demands exactly
            // one button for the Goldfish prefab.
            var button = filter.parentSlider.gameObject.GetComponentsInChildren<FishSelectButton>(true).Single(b => b.ThisLivingEntity == fish);
            Assert.True(button.LockedSprite.gameObject.activeSelf);
            Assert.Equal(string.Empty, button.Text.text);
            // A locked fish shows its model with the material named Locked, no text and the locked
            // sprite.
            Assert.Equal("Locked", button.GetComponentInChildren<SkinnedMeshRenderer>().sharedMaterial.name);
            Click(button);
            // Clicking a locked fish shows the locked anchor and the achievement's name instead of
            // selecting it.
            Assert.True(filter.LockedAnchor.activeSelf && !filter.UnlockedAnchor.activeSelf);
            Assert.Contains("[LockedText] Requires achievement:\n" + SteamStatsAndAchievements.GetName(Achievement.ACH_CONQUEROR_CRAB), ConsoleText);
        }

        [Fact]
        public void APickerRebuiltShorterKeepsItsChoiceInTheList()
        {
            LoadMap();
            var filter = Object.FindObjectOfType<FishSelectFilterButton>();
            Click(filter);
            Step();
            // The template, then a button for each creature.
            var buttons = filter.parentSlider.gameObject.GetComponentsInChildren<FishSelectButton>(true);
            // Choosing through OnClicked directly selects the last creature without simulating a
            // click.
            filter.OnClicked(buttons.Last());
            // Removing that creature from ActiveSpawns makes the next rebuild one button shorter.
            Map.Instance.ActiveSpawns.Remove(buttons.Last().ThisLivingEntity);
            Click(filter);
            // Selected counts creatures from zero without the template, so with a template plus 5
            // creatures (Length 6) the choice was 4; after the rebuild only 4 creatures remain and
            // the choice moves to the new last index, 3, which is 6 - 3.
            Assert.Equal(buttons.Length - 3, filter.Selected);
            AssertCleanLog();
        }

        // ---- settings ----
        [Fact]
        public void GraphicsAndControlsAreKeptAcrossARestartAndApplied()
        {
            // Each setting is changed before the reset, so reading it back afterwards shows it was
            // persisted.
            Graphics.Quality = 1;
            Graphics.Set(Graphics.Setting.SUNSHAFTS, 0f);
            Graphics.Set(Graphics.Setting.DISPLAY_FPS, 1f);
            Controls.Instance.Set(Controls.Setting.Forward, KeyCode.UpArrow);

            Engine.Reset();
            // The reset clears the prefs folder, so it is pointed back at this fact's folder
            // before the settings are read again.
            PlayerPrefs.Folder = Folder;
            Assert.Equal((int)KeyCode.UpArrow, Controls.Instance.Get(Controls.Setting.Forward));
            var camera = InGameCamera.Instance;
            var light = Make("Lamp").AddComponent<LightInstance>();
            var fps = Build<tk2dTextMesh>("FPS", t => t.gameObject.AddComponent<FPSLabel>());
            Step(60);
            // With quality 1 and sun shafts set to 0, the camera has sun shafts off but bloom on.
            Assert.False(camera.GetComponent<ImageEffects.SunShafts>().enabled);
            Assert.True(camera.GetComponent<ImageEffects.Bloom>().enabled);
            Assert.True(light.gameObject.activeSelf);
            // Either reading is accepted for the FPS label after 60 frames.
            Assert.Matches(@"\[FPS\] FPS: (49|50)\b", ConsoleText);
            Click(Make("Apply").AddComponent<ApplyVideoSettingsButton>(), "ApplyVideoSettings");
            Assert.True(light.gameObject.activeSelf);
            // Turning the FPS display off hides the label at once, without a frame.
            Graphics.Set(Graphics.Setting.DISPLAY_FPS, 0f);
            Assert.False(fps.gameObject.activeSelf);
        }

        [Fact]
        public void TheServerSettingsDialogueSavesTheSettings()
        {
            ServerSettings.Instance[ServerSettings.S.ServerName] = "Reef";
            // Deleting the settings file means only the dialogue's save can bring the name back
            // after the reset.
            File.Delete(Path.Combine(Folder, "ServerSettings.json"));
            LoadMap();
            // The button is activated by hand before it is clicked.
            ServerSettingsButton.Instance.gameObject.SetActive(true);
            Click(ServerSettingsButton.Instance);
            // The first tk2d item in the dialogue is the one clicked to save.
            Click(Object.FindObjectOfType<Dialogue>().GetComponentInChildren<tk2dUIItem>());

            Engine.Reset();
            Assert.Equal("Reef", ServerSettings.Instance[ServerSettings.S.ServerName]);
        }

        // ---- in game ----
        [Fact]
        public void EnterOpensTheChatAndTheHostsFishSaysTheLineAsABubble()
        {
            LoadMap();
            var chat = ChatInterfaces.Instance;
            // Free TCP and UDP ports let the Server added next bind without clashing with other
            // programs.
            ServerSettings.Instance[ServerSettings.I.TCP_PORT] = FreePort(SocketType.Stream, ProtocolType.Tcp);
            ServerSettings.Instance[ServerSettings.I.UDP_PORT] = FreePort(SocketType.Dgram, ProtocolType.Udp);
            // With a Server on the map this instance hosts, so its own fish speaks the line
            // locally.
            Map.Instance.gameObject.AddComponent<Server>();
            Play("Goldfish");
            Press(KeyCode.Return);
            Assert.True(chat.gameObject.activeSelf);
            chat.TextInput.Text = "Hello reef";
            Press(KeyCode.Return);
            // Sending clears the input box and shows the line as a bubble over the fish, within
            // the same key press.
            Assert.Equal(string.Empty, chat.TextInput.Text);
            Assert.Equal("Hello reef", Object.FindObjectOfType<Bubble>().Text);
            // The logged chat line carries the fish's name before the message.
            Assert.Contains("] ^c9959Goldfish:^c9959 Hello reef", ConsoleText);
        }

        [Fact]
        public void TheChatListOpensAtItsRestPosition()
        {
            var chat = Build<ChatInterfaces>("Chat", c =>
            {
                c.container = Make("Messages", c.gameObject).transform;
                // The container is placed before Awake so that this position is the rest position
                // the chat list must open at.
                c.container.localPosition = Vector3.up * 3f;
                c.Example = Make("Line", c.gameObject).AddComponent<tk2dTextMesh>();
            });
            Step();
            chat.gameObject.SetActive(true);
            Assert.Equal(Vector3.up * 3f, chat.container.localPosition);
        }

        [Fact]
        public void AConnectedClientSendsTheChatLineAsAClientChatPacket()
        {
            var (socket, server) = SocketPair();
            // A five-second timeout makes a missing packet fail the Receive below instead of
            // hanging the run.
            server.ReceiveTimeout = 5000;
            // A Player whose ServerConnection uses the test's end of the pair makes this instance
            // a client of the other end.
            Make("Player").AddComponent<Player>().ServerConnection = new ConnectionHandler(socket, new PlayerPacketExecutor());
            LoadMap();
            Step();
            // Turning the playtime menu first puts the game into play so that Return sends the
            // chat line.
            PlaytimeMenu.Instance.Turn(true);
            var chat = ChatInterfaces.Instance;
            chat.gameObject.SetActive(true);
            chat.TextInput.Text = "Hello server";
            Press(KeyCode.Return);
            var frame = new byte[256];
            // One Receive reads the frame; the byte stream starts after its first four bytes and
            // its first byte is the opcode.
            var stream = new ByteStream(frame, 4, server.Receive(frame) - 4);
            var packet = Assert.IsType<ClientChatPacket>(PacketManager.PacketForOpcode(stream.GetUnsignedByte()));
            packet.Deserialize(stream);
            Assert.Equal("Hello server", packet.message);
            // A client sends the line to the server and draws no bubble of its own.
            Assert.Null(Object.FindObjectOfType<Bubble>());
        }

        [Fact]
        public void MultiplayerTableListsThePlayersWhileTabIsHeld()
        {
            Make("Player").AddComponent<Player>();
            var packet = new PlayerTablePacket();
            // The first row uses the local Steam persona name; the second, level -1, is shown with
            // dashes.
            packet.States.Add(new PlayerTablePacket.PlayerState { name = SteamFriends.GetPersonaName(), fish = "Pike", kd = "-/-", level = 3 });
            packet.States.Add(new PlayerTablePacket.PlayerState { name = "Server", fish = "-", kd = "-/-", level = -1 });
            MultiplayerTable.Instance.Packet = packet;
            Step();
            Assert.False(MultiplayerTable.Instance.gameObject.activeSelf);
            Input.SetKey(KeyCode.Tab, true);
            // Two frames with Tab held show the table and build its rows in packet order.
            Step(2);
            var rows = MultiplayerTable.Instance.container.GetComponentsInChildren<MultiplayerTableUnit>();
            Assert.Equal(new[] { "Pike", "-" }, rows.Select(r => r.Fish.text));
            Assert.Equal(new[] { "3", "-" }, rows.Select(r => r.Level.text));
            // Only the first row, the one with the local name, shows its sprite.
            Assert.Equal(new[] { true, false }, rows.Select(r => r.sprite.gameObject.activeSelf));
            // Rows are spaced so the second row sits at y -1.1.
            Assert.Equal(-1.1f, rows[1].transform.localPosition.y, 4);
            Input.SetKey(KeyCode.Tab, false);
            Step();
            Assert.False(MultiplayerTable.Instance.gameObject.activeSelf);
        }

        [Fact]
        public void FishDescriptionShowsTheStatsOfTheChosenFish()
        {
            // Fill runs as the setup, so every private text field has a text mesh before Awake,
            // and the sheet hides itself on activation.
            var sheet = Build<FishDescription>("Description", Fill);
            Assert.False(sheet.gameObject.activeSelf);
            // Setting Entity shows the sheet and writes the chosen fish's stats into the filled
            // fields.
            FishDescription.Instance.Entity = Fish("Pike");
            Assert.True(sheet.gameObject.activeSelf);
            Assert.Contains("[_nameLabel] Pike", ConsoleText);
            Assert.Contains("[_speed] 2m/s", ConsoleText);
            Assert.Contains("[_size3] 0.8m", ConsoleText);
            // The trailing newline makes the match end with the value, so a longer name starting
            // with the same word would not pass.
            Assert.Contains("[_passiveName] Bleed\n", ConsoleText);
            Assert.Contains("[_activeName] none\n", ConsoleText);
        }

        [Fact]
        public void SpectateKillsThePlayersFishAndFreesTheCameraUntilTheNextSpawn()
        {
            LoadMap();
            var fish = Play("Goldfish");
            // The method name is spelled as SpectateButton declares it.
            Click(Make("Spectate").AddComponent<SpectateButton>(), "CLick");
            var spectator = InGameCamera.Instance.GetComponent<SpectateController>();
            // The click kills the player's fish at once and puts the game into playing state while
            // spectating.
            Assert.True(fish.Dead && SpectateButton.IsSpectating && PlaytimeMenu.STATE);
            Step();
            Assert.True(PlayerController.Instance == null);
            var start = spectator.transform.position;
            Input.SetKey(KeyCode.W, true);
            // Holding W for 100 frames must move the free camera more than one unit.
            Step(100);
            Assert.True(Vector3.Distance(start, spectator.transform.position) > 1f);
            Input.SetKey(KeyCode.W, false);
            // Spawning the next fish removes the spectator controller one frame later.
            Play("Goldfish");
            Step();
            Assert.True(spectator == null);
        }

        [Fact]
        public void TargetMarksWhatThePlayerBitAndShowsItsDistance()
        {
            LoadMap();
            var fish = Play("Goldfish");
            var target = Target.Instance;
            var prey = NpcGenerator.Spawn(Fish("Zibra"), fish.transform.position + Vector3.right * 3);
            // A small hit from the player is what makes the prey the target.
            PlayerController.Instance.DealDamage(prey, 0.1f);
            Step();
            Assert.Contains("[nameTextMesh] Zibra", ConsoleText);
            // The distance label shows a number, with optional decimals, followed by m.
            Assert.Matches(@"\[distanceTextMesh\] \d+(\.\d+)?m", ConsoleText);
            Assert.Equal(prey.transform.position, target.transform.position);
            // The marker sits on the prey and is mirrored in x, scaled by 0.6 of the prey's Scale:
            // a prey with Scale 2 gives (-1.2, 1.2, 1.2).
            Assert.Equal(new Vector3(-1, 1, 1) * prey.Scale * 0.6f, target.transform.localScale);
            // Clearing Thing hides the marker at once.
            Target.Instance.Thing = null;
            Assert.False(target.gameObject.activeSelf);
        }

        [Fact]
        public void ModeOnlyObjectsStayOnlyInTheirModeAndAKillzoneKillsWhatEnters()
        {
            // The mode is set before the map loads so ModeOnly objects see it when they start.
            Gameplay.Instance.GameMode = Gameplay.Mode.Golden_rush;
            LoadMap();
            var modes = new[] { Gameplay.Mode.Golden_rush, Gameplay.Mode.COMMON, Gameplay.Mode.Crab_madness };
            var only = modes.Select(mode => Build<ModeOnly>(mode + " only", m => m.Mode = mode)).ToArray();
            var position = new Vector3(20f, -25f, 20f);
            var fish = NpcGenerator.Spawn(Fish("Pike"), position);
            // The trigger box is 4 units wide and centred on the fish, so the fish is inside it
            // from its first frame.
            Build<BoxCollider>("Killzone", b => { b.transform.position = position; b.isTrigger = true; b.size = Vector3.one * 4f; b.gameObject.AddComponent<Killzone>(); });
            Step(2);
            // In Golden rush the Golden rush and COMMON objects stay, while the Crab madness one
            // is destroyed.
            Assert.Equal(new[] { true, true, false }, only.Select(m => m != null));
            Assert.True(fish.Dead);
            // The dead fish's body remains for at least 200 more frames and is removed within the
            // next 60.
            Step(200);
            Assert.True(fish != null);
            Step(60);
            Assert.True(fish == null);
        }

        // ---- what only draws ----
        [Fact]
        public void WhatOnlyDrawsRunsWithoutErrorsOnTheFishAndInTheMap()
        {
            LoadMap();
            var fish = Play("Goldfish");
            // The eyes and parts below are attached to the fish's first child, its model.
            var model = fish.transform.GetChild(0).gameObject;
            var eyeMaterial = new Material();
            eyeMaterial.SetFloat("_vieckoSlide", 0.2f);
            eyeMaterial.SetFloat("_eyeScale", 1f);
            var eyes = new[] { Eye.EyeType.Left, Eye.EyeType.Right }.Select(type => Build<Eye>("Eye" + type, e =>
            {
                e.gameObject.AddComponent<MeshRenderer>().sharedMaterial = eyeMaterial;
                e.Type = type;
                e.Main = fish;
            }, model)).ToArray();
            // The size is taken after activation; after 300 frames the eyes are expected at 1.75
            // times it.
            var eyeSize = eyes[0].transform.localScale;
            var tail = Make("Tail", model).AddComponent<Tail>();
            Make("Fin", model).AddComponent<SmoothTail>();
            Make("Jaw", model).AddComponent<Jaw>();
            Make("Face", model).AddComponent<OctopusFace>().gameObject.AddComponent<Damager>();
            fish.WoundDecals.AddProjector(Vector3.right, fish.transform.position, Vector3.one, Vector3.up);
            // A probe step of half the map root's x size gives the four probes expected below.
            var reflections = Build<Reflectionligting>("Reflections", r => { r.map = Map.Instance; r.Probes = new List<ReflectionProbe>(); r.Step = Map.Instance.Root._size.x / 2f; });
            // The 40-unit trigger box around the fish makes the camera's FogReduce rise above 0.1.
            Build<BoxCollider>("Cave", b => { b.transform.position = fish.transform.position; b.isTrigger = true; b.size = Vector3.one * 40f; b.gameObject.AddComponent<FogReducer>(); });
            Assert.NotNull(GFX.Instance.Spawn("BloodOP", fish.transform.position, Quaternion.identity));
            Step(150);
            fish.SprintRender.Emit(0.5f);
            // Emit turns sprint emission on at once; 150 frames later it has turned off again.
            Assert.True(fish.SprintRender.PS.emission.enabled);
            Step(150);
            Assert.DoesNotContain("Exception", ConsoleText);
            // This check is stricter than AssertCleanLog: any "Error" text fails, not only
            // "Error:".
            Assert.DoesNotContain("Error", ConsoleText);
            Assert.Equal(4, reflections.Probes.Count);
            Assert.True(InGameCamera.Instance.FogReduce > 0.1f);
            Assert.Same(fish, tail.Thing);
            Assert.Equal(eyeSize * 1.75f, eyes[0].transform.localScale);
            var eyeMaterials = eyes.Select(e => e.GetComponent<MeshRenderer>().sharedMaterial).Distinct();
            // Both eyes end up sharing one material, and it is not the material they were given.
            Assert.NotSame(eyeMaterial, Assert.Single(eyeMaterials));
            Assert.False(fish.SprintRender.PS.emission.enabled);

            // The reflection probes stay on a change to quality 3, as at start.
            Graphics.Quality = 3;
            Assert.True(reflections.gameObject.activeSelf);
        }

        // ---- Steam ----
        [Fact]
        public void CrabLevelsUnlockTheCrabAchievementsOnceAndStoreThem()
        {
            Gameplay.Instance.GameMode = Gameplay.Mode.Crab_madness;
            LoadMap();
            LivingEntity crab = Play("RedCrab");
            // Three frames are enough for the stats and achievements to arrive from Steam.
            Step(3);
            Assert.Contains("Received stats and achievements from Steam", ConsoleText);
            // Level 5 unlocks only the level-5 achievement; level 10 is still locked.
            crab.Level = 5;
            Step(3);
            Assert.True(SteamStatsAndAchievements.IsAchieved(Achievement.ACH_CRAB_LV5));
            Assert.False(SteamStatsAndAchievements.IsAchieved(Achievement.ACH_CRAB_LV10));
            Assert.Contains("Achievement 'ACH_CRAB_LV5' unlocked!", ConsoleText);
            crab.Level = 10;
            Step(3);
            Assert.Contains("Achievement 'ACH_CRAB_LV10' unlocked!", ConsoleText);
            // One dialogue each: the achievement already achieved is not unlocked again.
            Assert.Single(Regex.Matches(ConsoleText, @"\[Label\] ACH_CRAB_LV5"));
            Assert.Single(Regex.Matches(ConsoleText, @"\[Label\] ACH_CRAB_LV10"));
            // An award granted while networked is stored too.
            Make("Player").AddComponent<Player>();
            // The current console length marks where new output begins, so only the store from
            // this award is checked.
            int seen = ConsoleText.Length;
            // This achievement is already unlocked, yet granting it while a Player exists must
            // still store the stats.
            SteamStatsAndAchievements.Achieve(Achievement.ACH_CRAB_LV10);
            Step(3);
            Assert.Contains("StoreStats - success", ConsoleText.Substring(seen));
        }

        // ---- audio ----
        [Fact]
        public void AudiomanagerPoolsSoundEffectsLogsAnUnknownClipAndKeepsTheVolumes()
        {
            Audiomanager.Create();
            Audiomanager.MusicVolume = 0.8f;
            Audiomanager.SoundVolume = 0.5f;
            // With music volume 0.8 and sound volume 0.5 the music source plays at 0.16.
            Assert.Equal(0.16f, Audiomanager.Instance.GetComponent<AudioSource>().volume, 4);
            // A sound effect asked for at 0.4 plays at 0.4 times the sound volume 0.5, which is
            // 0.2.
            Audiomanager.Instance.PlaySoundEffect("Hit3", Vector3.one, 0.4f);
            var sound = Audiomanager.Instance.GetComponentInChildren<AudioSoundEffect>();
            Assert.Equal("Hit3", sound.clip.name);
            Assert.Equal(0.2f, sound.volume, 4);
            // When the clip ends the effect returns to the pool.
            StepUntil(() => Audiomanager.Instance.Pool.Count == 1);
            // The next effect takes the pooled one, so the pool empties and the same object now
            // plays the collision clip.
            Audiomanager.Instance.PlaySoundEffect("collision", Vector3.zero);
            Assert.Empty(Audiomanager.Instance.Pool);
            Assert.Equal("collision", sound.clip.name);
            StepUntil(() => Audiomanager.Instance.Pool.Count == 1);
            // An unknown name is logged and the pooled sound keeps its last clip.
            Audiomanager.Instance.PlaySoundEffect("NoSuchClip", Vector3.zero);
            // This fact logs "Error:" on purpose, so it does not call AssertCleanLog.
            Assert.Contains("Error: Not found audio: NoSuchClip", ConsoleText);
            Assert.Equal("collision", Assert.Single(Audiomanager.Instance.GetComponentsInChildren<AudioSoundEffect>()).clip.name);

            // After the reset the volumes are set to 0, then Create must load the saved 0.8 and
            // 0.5.
            Engine.Reset();
            Audiomanager.MusicVolume = Audiomanager.SoundVolume = 0f;
            Audiomanager.Create();
            Assert.Equal(0.8f, Audiomanager.MusicVolume);
            Assert.Equal(0.5f, Audiomanager.SoundVolume);
        }

        [Fact]
        public void TheSwimSoundFollowsTheFishsSpeed()
        {
            LoadMap();
            var fish = Play("Goldfish");
            Step(150);
            // After 150 idle frames the fish is still, its swim sound silent and its pitch at 0.3.
            Assert.Equal(new[] { 0f, 0f, 0.3f }, new[] { fish.Magnitude, fish.Swim.volume, fish.Swim.pitch });
            Input.SetKey(KeyCode.W, true);
            Step(150);
            Assert.True(fish.Magnitude > 1f);
            Assert.Equal(0.3f * Audiomanager.SoundVolume, fish.Swim.volume, 4);
            // Pitch rises with speed: a magnitude of 3 gives 0.3 + 3 / 15 = 0.5.
            Assert.Equal(0.3f + fish.Magnitude / 15f, fish.Swim.pitch, 2);
        }
    }
}
