using System.Collections.Generic;
using System.Linq;
using GameServer;
using Saga;
using Toad.XMPP;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The chat overlay (J111-J113, J100, J014) between the game's player and a second player,
	/// through the stand-in chat server.
	/// </summary>
	public class ChatTests
	{
		/// <summary>Logs in to HOME and waits until the chat window sits in its world channel's room.</summary>
		private static Game LogIn()
		{
			Game game = new Game();
			game.LogInToHome();
			Assert.True(game.Player.RunUntil(() => game.Servers.Chat.Occupants("world_1").Contains(GameManager.GetPlayer().playerId.ToString())));
			return game;
		}

		private static ChatWindow Window()
		{
			return ChatRoot.Instance.ChatWindow;
		}

		/// <summary>Types a line in the open chat window and sends it.</summary>
		private static void Say(Game _game, string _text)
		{
			Wiring.Field<InputField>(Window(), "inputField").text = _text;
			_game.Player.Call("ChatWindow.OnSendButton");
		}

		private static void See(Game _game, string _text)
		{
			Assert.True(_game.Player.RunUntil(() => _game.ScreenShows(_text), 10f),
				"not shown: " + _text + "\nscreen: " + string.Join(" | ", _game.Player.ScreenTexts()) + "\n" + string.Join("\n", _game.Player.Log.Where(l => !l.StartsWith("Warning: Master")).TakeLast(10)));
		}

		/// <summary>The second player in the world channel's room and on the chat server.</summary>
		private static SecondClient SecondInWorld(Game _game)
		{
			SecondClient second = SecondClient.LogIn(_game.Servers);
			Assert.Equal(1, second.Send(1601).GetInt("world_room_id"));
			second.ChatSignIn();
			second.JoinRoom("world_1");
			return second;
		}

		[Fact]
		public void WorldChannelMessagesGoBothWays()
		{
			using (Game game = LogIn())
			using (SecondClient second = SecondInWorld(game)) {
				second.Chat.SendRoomMessage("world_1", "Hello all", second.Profile());
				See(game, "Second: Hello all");

				game.Player.Call("ChatWindow.OnOpenButton");
				See(game, "Hello all");
				Say(game, "Hi there");
				Assert.True(second.WaitChat(() => second.Messages.Any(m => m.room == "world_1" && m.body == "Hi there" && m.properties["name"] == "Player")));
				See(game, "Hi there");
				Assert.Equal(string.Empty, Wiring.Field<InputField>(Window(), "inputField").text);
			}
		}

		[Fact]
		public void GuildRoomMessagesReachTheGuildsMembers()
		{
			using (Game game = LogIn())
			using (SecondClient second = SecondClient.LogIn(game.Servers)) {
				game.Servers.Change(w => {
					GuildRecord guild = GuildWorld.Of(w).Create(w.FindPlayer(GameManager.GetPlayer().playerId), "Knights");
					GuildWorld.Of(w).Join(guild, second.Player, GuildRoleId.MEMBER);
					return guild;
				});
				// The guild's room follows the guild data, which the guild scene loads.
				game.Player.Call("HomeMain.PressGuildButton");
				game.WaitFor(SceneManager.SceneId.GUILD);
				Assert.True(game.Player.RunUntil(() => game.Servers.Chat.Occupants("guild_1").Count == 1));
				second.ChatSignIn();
				second.JoinRoom("guild_1");

				second.Chat.SendRoomMessage("guild_1", "Raid tonight?", second.Profile());
				See(game, "Second: Raid tonight?");
				game.Player.Call("ChatWindow.OnOpenButton");
				Wiring.Field<Toggle>(Window(), "guildTab").isOn = true;
				Say(game, "Count me in");
				Assert.True(second.WaitChat(() => second.Messages.Any(m => m.room == "guild_1" && m.body == "Count me in")));
			}
		}

		[Fact]
		public void AStrangerCannotEnterAGuildRoomOrAnotherChannel()
		{
			using (Game game = LogIn())
			using (SecondClient second = SecondClient.LogIn(game.Servers)) {
				game.Servers.Change(w => GuildWorld.Of(w).Create(w.FindPlayer(GameManager.GetPlayer().playerId), "Knights"));
				second.Send(1601);
				second.ChatSignIn();
				List<string> refused = new List<string>();
				second.Chat.onRoomError += refused.Add;
				second.Chat.JoinRoom("guild_1", second.PlayerId.ToString(), 0);
				second.Chat.JoinRoom("world_2", second.PlayerId.ToString(), 0);
				Assert.True(second.WaitChat(() => refused.Count == 2));
				Assert.Empty(game.Servers.Chat.Occupants("world_2"));
			}
		}

		/// <summary>Opens the channel list from the window's channel button; its rows hold two channels each.</summary>
		private static void OpenChannels(Game _game)
		{
			_game.Player.Call("ChatWindow.OnOpenButton");
			// The channel button (its label shows the channel).
			Wiring.Field<Button>(Wiring.Field<ChatChannelSelector>(Window(), "channelSelector"), "channelSelector").onClick.Invoke();
			Assert.True(_game.Player.RunUntil(() => _game.Player.Find<ChatWorldChannels>() != null));
			Wiring.GiveRows<ChatChannelRow>(Wiring.Field<InfiniteScroll>(_game.Player.Find<ChatWorldChannels>(), "infScroll"), _row => {
				for (int i = 0; i < 2; i++) {
					UnityEngine.GameObject slot = new UnityEngine.GameObject("Channel" + i);
					slot.transform.SetParent(_row.transform, false);
					slot.AddComponent<Button>();
					slot.AddComponent<UnityEngine.Animator>();
					new UnityEngine.GameObject("Label").AddComponent<Text>().transform.SetParent(slot.transform, false);
					new UnityEngine.GameObject("SelectedFrame").AddComponent<Image>().transform.SetParent(slot.transform, false);
				}
			});
			Assert.True(_game.Player.RunUntil(() => _game.ScreenShows("CH2")));
		}

		[Fact]
		public void ChangingTheChannelMovesToItsRoom()
		{
			using (Game game = LogIn()) {
				OpenChannels(game);
				Assert.True(game.Player.Tap("CH2"));
				string me = GameManager.GetPlayer().playerId.ToString();
				Assert.True(game.Player.RunUntil(() => game.Servers.Chat.Occupants("world_2").Contains(me)));
				Assert.DoesNotContain(me, game.Servers.Chat.Occupants("world_1"));
				Assert.Equal(2, game.Servers.World.FindPlayer(GameManager.GetPlayer().playerId).WorldChannel);
				See(game, "You joined channel 2.");
			}
		}

		[Fact]
		public void AFullChannelKeepsThePlayerWhereItIs()
		{
			using (Game game = LogIn())
			using (SecondClient second = SecondClient.LogIn(game.Servers)) {
				Assert.Equal(3, second.Send(1602, new Dictionary<string, object> { { "channel_id", 3 } }).GetInt("world_room_id"));
				game.Servers.Change(w => ChatWorld.Of(w).ChannelCapacity = 1);
				OpenChannels(game);
				Assert.True(game.Player.Tap("CH3"));
				See(game, "Capacity");
				Assert.Equal(1, game.Servers.World.FindPlayer(GameManager.GetPlayer().playerId).WorldChannel);
				Assert.Contains(GameManager.GetPlayer().playerId.ToString(), game.Servers.Chat.Occupants("world_1"));
			}
		}

		[Fact]
		public void APrivateChatWithAPlayerPickedByIdGoesBothWays()
		{
			using (Game game = LogIn())
			using (SecondClient second = SecondClient.LogIn(game.Servers)) {
				second.ChatSignIn();
				game.Player.Call("ChatWindow.OnOpenButton");
				Wiring.Field<Toggle>(Window(), "privateTab").isOn = true;
				game.Player.Call("ChatWindow.OnDirectMessageButton");
				Assert.True(game.Player.RunUntil(() => game.Player.Find<ChatSelectToDirectMessage>() != null));
				ChatSelectToDirectMessage entry = game.Player.Find<ChatSelectToDirectMessage>();
				Assert.True(game.Player.RunUntil(() => entry.contents.GetComponentsInChildren<Button>().Length > 0));
				entry.GetComponentInChildren<InputField>().text = second.PlayerId.ToString();
				entry.contents.GetComponentsInChildren<Button>()[0].onClick.Invoke();

				Say(game, "Hello Second");
				Assert.True(second.WaitChat(() => second.Messages.Any(m => m.type == "chat" && m.body == "Hello Second" && m.sender == GameManager.GetPlayer().playerId.ToString())));
				second.Chat.SendPrivateMessage(GameManager.GetPlayer().playerId.ToString(), "Hello Player", second.Profile());
				See(game, "Hello Player");
				Assert.Contains(second.PlayerId, game.Servers.World.FindPlayer(GameManager.GetPlayer().playerId).ChatRoster);
			}
		}

		[Fact]
		public void AGuildInvitationLinkOpensTheGuildAndJoinsIt()
		{
			using (Game game = LogIn())
			using (SecondClient second = SecondClient.LogIn(game.Servers)) {
				GuildRecord guild = game.Servers.Change(w => {
					GuildRecord g = GuildWorld.Of(w).Create(second.Player, "Knights");
					g.CfgJoinRule = GuildJoinRule.INVITE;
					return g;
				});
				second.ChatSignIn();
				second.Chat.SendPrivateMessage(GameManager.GetPlayer().playerId.ToString(), "Join us!", second.Profile("invite_guild:" + guild.Id));
				See(game, "Second: Join us!");

				game.Player.Call("ChatWindow.OnOpenButton");
				Wiring.Field<Toggle>(Window(), "privateTab").isOn = true;
				game.Player.Call("ChatWindow.OpenPrivateChat " + second.PlayerId);
				game.Player.RunFor(0.1f);
				Wiring.Rows<ChatMessageItem>().Single(r => !(r is ChatListItem) && r.Content.Content == "Join us!").GetComponent<Button>().onClick.Invoke();
				Assert.True(game.Player.RunUntil(() => game.IsShowing(SceneManager.SceneId.OTHER_GUILD)));
				See(game, "Invitation only");

				game.Player.Call("GuildInformationUIView.OnButtonRequest");
				Wiring.Rows<UIRecommend>().Last().OnOk();
				See(game, "You joined Knights.");
				Assert.Equal(guild.Id, game.Servers.World.FindPlayer(GameManager.GetPlayer().playerId).GuildId);

				// The chat's guild button goes to the own guild.
				Assert.True(game.Player.RunUntil(() => game.Servers.Chat.Occupants("guild_" + guild.Id).Contains(GameManager.GetPlayer().playerId.ToString())));
				game.Player.Call("ChatWindow.OnGuildButton");
				game.WaitFor(SceneManager.SceneId.GUILD);
				See(game, "Player joined Knights.");
			}
		}

		[Fact]
		public void TheCoopTabAsksForTheRequestList()
		{
			List<string> log = new List<string>();
			using (Game game = new Game(new ServerSettings { Log = _line => { lock (log) { log.Add(_line); } } })) {
				game.LogInToHome();
				game.Player.Call("ChatWindow.OnOpenButton");
				Wiring.Field<Toggle>(Window(), "connectTab").isOn = true;
				Assert.True(game.Player.RunUntil(() => { lock (log) { return log.Contains("[Game] <- 5505"); } }));
				Assert.NotNull(game.Player.Find<ConnectBattleRequestListUIView>());

				Wiring.Field<Toggle>(Window(), "worldTab").isOn = true;
				game.Player.Call("ChatWindow.CloseConnectChat");
				game.Player.RunFor(0.1f);
				Assert.Null(game.Player.Find<ConnectBattleRequestListUIView>());
			}
		}
	}
}
