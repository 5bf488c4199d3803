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
	/// The chat overlay between the game's player and a second player,
	/// through the stand-in chat server.
	/// </summary>
	public class ChatTests
	{
		/// <summary>
		/// Logs in to HOME (the chat line shows once the login bonus is closed; its popup covers the chat) and waits until the
		/// chat window sits in its world channel's room.
		/// </summary>
		private static Game LogIn(ServerSettings _settings = null)
		{
			Game game = new Game(_settings);
			game.LogInToHomeScreen();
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
			_game.Typed("type ChatWindow(Clone)/inputField " + _text);
			_game.Tap("sendButton");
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
				game.See("Second: Hello all");
				// The closed window's chat line shows it for its clip's length; the channel button is the open window's.
				game.Player.RunFor(0.5f);
				Assert.True(game.ScreenShows("Second: Hello all"));
				Assert.False(game.ScreenShows("CH1"));

				game.Tap("openButton");
				game.See("Hello all");
				Say(game, "Hi there");
				Assert.True(second.WaitChat(() => second.Messages.Any(m => m.room == "world_1" && m.body == "Hi there" && m.properties["name"] == "Player")));
				game.See("Hi there");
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
				game.See("Second: Raid tonight?");
				game.Tap("openButton");
				game.Tap("guildTab");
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
			_game.Tap("openButton");
			// The channel button (its label shows the channel).
			_game.Tap("channelSelector");
			Assert.True(_game.Player.RunUntil(() => _game.ScreenShows("CH2")));
		}

		[Fact]
		public void ChangingTheChannelMovesToItsRoom()
		{
			List<string> log = new List<string>();
			using (Game game = LogIn(new ServerSettings { Log = _line => { lock (log) { log.Add(_line); } } })) {
				OpenChannels(game);
				// The caption of the listed group is no channel's button.
				game.Player.Call("tap 1-50");
				// The group picker lists the groups of 50 channels; picking one lists its channels.
				game.Typed("ChatWorldChannels.OnClickChannelGroup");
				Assert.True(game.Player.RunUntil(() => game.Player.Call("ChatWorldChannelGroupPanel.OnClick@51-100").Length == 0));
				game.Tap("CH52");
				string me = GameManager.GetPlayer().playerId.ToString();
				Assert.True(game.Player.RunUntil(() => game.Servers.Chat.Occupants("world_52").Contains(me)));
				Assert.DoesNotContain(me, game.Servers.Chat.Occupants("world_1"));
				Assert.Equal(52, game.Servers.World.FindPlayer(GameManager.GetPlayer().playerId).WorldChannel);
				game.See("You joined channel 52.");
				lock (log)
				{
					Assert.Single(log, "[Game] <- 1602");
				}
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
				game.Tap("CH3");
				game.See("Capacity");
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
				game.Tap("openButton");
				game.Tap("privateTab");
				game.Tap("directMessageButton");
				Assert.True(game.Player.RunUntil(() => game.Player.Call("type PlayerId " + second.PlayerId).Length == 0));
				game.Tap("OK");

				Say(game, "Hello Second");
				Assert.True(second.WaitChat(() => second.Messages.Any(m => m.type == "chat" && m.body == "Hello Second" && m.sender == GameManager.GetPlayer().playerId.ToString())));
				second.Chat.SendPrivateMessage(GameManager.GetPlayer().playerId.ToString(), "Hello Player", second.Profile());
				game.See("Hello Player");
				Assert.Contains(second.PlayerId, game.Servers.World.FindPlayer(GameManager.GetPlayer().playerId).ChatRoster);

				// In the list of conversations, the partner's name opens the conversation (the row's
				// delete button stands apart).
				game.Tap("backButton");
				game.Tap("Second@Hello Player");
				game.See("Hello Second");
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
				game.See("Second: Join us!");

				game.Tap("openButton");
				game.Tap("privateTab");
				game.Player.Call("ChatWindow.OpenPrivateChat " + second.PlayerId);
				game.Player.RunFor(0.1f);
				game.Tap("Join us!");
				Assert.True(game.Player.RunUntil(() => game.IsShowing(SceneManager.SceneId.OTHER_GUILD)));
				game.See("Invitation only");

				game.Player.Call("GuildInformationUIView.OnButtonRequest");
				game.Ok();
				game.See("You joined Knights.");
				game.Ok();
				Assert.Equal(guild.Id, game.Servers.World.FindPlayer(GameManager.GetPlayer().playerId).GuildId);

				// The chat's guild tab has a button that goes to the own guild.
				Assert.True(game.Player.RunUntil(() => game.Servers.Chat.Occupants("guild_" + guild.Id).Contains(GameManager.GetPlayer().playerId.ToString())));
				game.Tap("openButton");
				game.Tap("guildTab");
				game.Tap("guildButton");
				game.WaitFor(SceneManager.SceneId.GUILD);
				game.See("Player joined Knights.");
			}
		}

		[Fact]
		public void AProfilesGuildButtonOpensThatGuild()
		{
			using (Game game = LogIn())
			using (SecondClient second = SecondInWorld(game)) {
				game.Servers.Change(w => GuildWorld.Of(w).Create(second.Player, "Knights"));
				second.Chat.SendRoomMessage("world_1", "Knights recruiting", second.Profile());
				game.Tap("openButton");
				Assert.True(game.Player.RunUntil(() => Wiring.Rows<ChatMessageItem>().Any(r => r.Content.Content == "Knights recruiting")));
				// The sender's avatar beside the message opens the profile.
				game.Tap("Knights recruiting");
				game.Tap("ButtonGuild");
				Assert.True(game.Player.RunUntil(() => game.IsShowing(SceneManager.SceneId.OTHER_GUILD)));
				game.See("Ask to join");
				game.See("Knights");
			}
		}

		[Fact]
		public void TheCoopTabAsksForTheRequestList()
		{
			List<string> log = new List<string>();
			using (Game game = new Game(new ServerSettings { Log = _line => { lock (log) { log.Add(_line); } } })) {
				game.LogInToHomeScreen();
				game.Tap("openButton");
				game.Tap("connectTab");
				Assert.True(game.Player.RunUntil(() => { lock (log) { return log.Contains("[Game] <- 5505"); } }));
				Assert.NotNull(game.Player.Find<ConnectBattleRequestListUIView>());
				game.See("Spring festival");

				// The list closes with the window; with no request open, it says so.
				game.Tap("closeButton");
				Assert.False(game.ScreenShows("Spring festival"));
				game.Servers.Change(w => { CoopWorld.Of(w).Rooms.Clear(); return 0; });
				game.Tap("openButton");
				game.See("No co-op requests.");

				game.Tap("worldTab");
				game.Player.Call("ChatWindow.CloseConnectChat");
				game.Player.RunFor(0.1f);
				Assert.Null(game.Player.Find<ConnectBattleRequestListUIView>());
			}
		}

		[Fact]
		public void ARenamedPlayerShowsTheNewNameOnTheChatServer()
		{
			using (Game game = LogIn())
			using (SecondClient second = SecondClient.LogIn(game.Servers)) {
				game.Player.Call("HomePlayerInfo.ShowPopupPlayerInformation");
				Assert.True(game.Player.RunUntil(() => game.Player.Find<PlayerInformationUIView>() != null));
				game.Player.Call("PlayerInformationUIView.EditPlayerName");
				game.Typed("type inputNameField Aria");
				game.Player.Call("PlayerInformationUIView.ChangePlayerName");

				GameServer.Player me = game.Servers.World.FindPlayer(GameManager.GetPlayer().playerId);
				Assert.True(game.Player.RunUntil(() => me.ChatCard != null && me.ChatCard.Nickname == "Aria"));
				Assert.Equal(me.IconId + "," + me.IconFrameId, me.ChatCard.Description);
				Assert.NotNull(me.ChatCard.Photo);

				second.ChatSignIn();
				string nickname = null;
				second.Chat.onVCard += (_user, _nickname, _description) => nickname = _nickname;
				second.Chat.RequestVCard(me.PlayerId.ToString());
				Assert.True(second.WaitChat(() => nickname == "Aria"));
			}
		}

		/// <summary>The game's player, master of a guild, with the guild scene up (its data loaded).</summary>
		private static GuildRecord MasterOfAGuild(Game _game)
		{
			GuildRecord guild = _game.Servers.Change(w => GuildWorld.Of(w).Create(w.FindPlayer(GameManager.GetPlayer().playerId), "Knights"));
			_game.Player.Call("HomeMain.PressGuildButton");
			_game.WaitFor(SceneManager.SceneId.GUILD);
			return guild;
		}

		[Fact]
		public void AMasterInvitesAPlayerFromTheirProfile()
		{
			using (Game game = LogIn())
			using (SecondClient second = SecondInWorld(game)) {
				GuildRecord guild = MasterOfAGuild(game);
				second.Chat.SendRoomMessage("world_1", "Anyone recruiting?", second.Profile());
				game.Tap("openButton");
				Assert.True(game.Player.RunUntil(() => Wiring.Rows<ChatMessageItem>().Any(r => r.Content.Content == "Anyone recruiting?")));

				// The sender's avatar opens the profile; its invite button, the invitation form.
				game.Tap("Anyone recruiting?");
				game.Tap("Invite");
				Assert.True(game.Player.RunUntil(() => game.Player.Find<InviteMessageUIView>() != null));
				game.Typed("type inputMessage Join Knights!");
				game.Tap("OK");

				Assert.True(second.WaitChat(() => second.Messages.Any(m => m.type == "chat" && m.body.StartsWith("Join Knights!") && m.properties["link"] == "invite_guild:" + guild.Id)));
			}
		}

		[Fact]
		public void AGuildMatePickedFromThePartnerListGetsAPrivateMessage()
		{
			using (Game game = LogIn())
			using (SecondClient second = SecondClient.LogIn(game.Servers)) {
				GuildRecord guild = MasterOfAGuild(game);
				game.Servers.Change(w => {
					GuildWorld.Of(w).Join(guild, second.Player, GuildRoleId.MEMBER);
					return w.FindPlayer(GameManager.GetPlayer().playerId).Follows.Add(900001);
				});
				game.Player.Call("GuildMain.Initialize");
				Assert.True(game.Player.RunUntil(() => GameManager.GetGuild().playerGuild != null && GameManager.GetGuild().playerGuild.members.Count == 2));
				second.ChatSignIn();

				// The partner list opens on the followed players; its guild tab lists the guild's members.
				game.Tap("openButton");
				game.Tap("privateTab");
				game.Tap("partnerListButton");
				game.See("Aria");
				game.Typed("ChatPartnerListUIView.OnGuildTab true");
				game.Tap("Second@Guild: Knights");
				Assert.False(game.ScreenShows("Aria"));
				game.Tap("OK");
				// The partner list's popup goes at the end of the frame; until then it covers the chat.
				Assert.True(game.Player.RunUntil(() => game.Player.Find<ChatPartnerListUIView>() == null));

				Say(game, "See you at the raid");
				Assert.True(second.WaitChat(() => second.Messages.Any(m => m.type == "chat" && m.body == "See you at the raid")));

				// The history tab lists the partners chatted with.
				game.Tap("backButton");
				game.Tap("partnerListButton");
				game.See("Aria");
				game.Typed("ChatPartnerListUIView.OnHistoryTab true");
				Assert.True(game.Player.RunUntil(() => game.ScreenShows("Guild: Knights") && !game.ScreenShows("Aria")));
			}
		}
	}
}
