/*
 * Runs the guild scene through the app's client and checks each outcome on the server's GuildWorld
 * records and on the client's GameManager copies. Setup that would be slow to reach on screen,
 * such as creating a guild, adding a member or ageing a master's last visit, is done directly
 * inside Servers.Change. SecondClient logins act as other players, either as members or by sending
 * numbered server messages whose state_code is asserted. Screen actions are named calls or taps,
 * each followed by See, RunUntil or RunFor so that the checks run only after the client has
 * handled the server's answer.
 */
using System;
using System.Linq;
using GameServer;
using Saga;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	/// <summary>The guild scene against the stand-in guild server, with a second player where a job needs one.</summary>
	public class GuildTests
	{
		/// <summary>Logs the game's player in to HOME.</summary>
		private static Game LogIn()
		{
			// The caller owns the returned Game and must dispose it, as each test does with using.
			Game game = new Game();
			game.LogInToHome();
			return game;
		}

		/// <summary>HOME's guild button.</summary>
		private static void EnterGuild(Game _game)
		{
			_game.Player.Call("HomeMain.PressGuildButton");
			_game.WaitFor(SceneManager.SceneId.GUILD);
		}

		/// <summary>A view of the guild scene, as its main holds it.</summary>
		private static T View<T>(Game _game, string _field)
		{
			// Reads a private field of GuildMain by its name, so renaming that field breaks every
			// test that uses it.
			return Wiring.Field<T>(_game.Player.Find<GuildMain>(), _field);
		}

		/// <summary>The row of a player in one of the guild's member lists.</summary>
		private static GuildMemberUIView MemberRow(int _playerId)
		{
			// Single throws unless exactly one row with data for that player is on screen, so call
			// it only once the list has loaded.
			return Wiring.Rows<GuildMemberUIView>().Single(r => r.data != null && r.data.playerId == _playerId);
		}

		private static GameServer.Player Me(Game _game)
		{
			// Maps the client's logged-in player id to its server-side record, so server checks
			// and changes reach the same account.
			return _game.Servers.World.FindPlayer(GameManager.GetPlayer().playerId);
		}

		/// <summary>A guild made on the server with _master as its master.</summary>
		private static GuildRecord MakeGuild(Game _game, GameServer.Player _master, string _name, int _joinRule = GuildJoinRule.AUTO)
		{
			// Runs inside Servers.Change so the guild exists before the client asks for it. The
			// default AUTO rule lets joins happen at once, and tests wait for the fixed intro text
			// to know a guild page has loaded.
			return _game.Servers.Change(w => {
				GuildRecord guild = GuildWorld.Of(w).Create(_master, _name);
				guild.CfgJoinRule = _joinRule;
				guild.Intro = "Friendly folk";
				return guild;
			});
		}

		/// <summary>Opens another guild's page and waits for its data.</summary>
		private static void ShowOther(Game _game, GuildRecord _guild)
		{
			_game.Player.Call("GuildMain.ShowOtherInformation " + _guild.Id);
			GuildInformationUIView information = View<GuildInformationUIView>(_game, "information");
			// The call returns before the server's answer arrives, so this polls until the
			// information view holds this guild's data and not that of a guild shown earlier.
			Assert.True(_game.Player.RunUntil(() => Wiring.Field<GuildData>(information, "data") != null && Wiring.Field<GuildData>(information, "data").guildId == _guild.Id));
		}

		/// <summary>The player is a member of the second player's guild, whose master has been away 15 days, and enters it: the takeover is offered.</summary>
		private static GuildRecord JoinAMasterLongAway(Game _game, SecondClient _second)
		{
			GuildRecord guild = MakeGuild(_game, _second.Player, "Knights");
			_game.Servers.Change(w => {
				// The player is added on the server as a plain member, not through the client, and
				// the master is set 15 days away, so the very next entry triggers the offer.
				GuildWorld.Of(w).Join(guild, w.FindPlayer(Me(_game).PlayerId), GuildRoleId.MEMBER);
				_second.Player.GuildLastSeen = DateTime.UtcNow.AddDays(-15);
				// Returns 0 only because Change expects a result.
				return 0;
			});
			EnterGuild(_game);
			_game.See("The guild master has not played for 14 days. Become the new master?");
			return guild;
		}

		/// <summary>Whether a picture of that art shows.</summary>
		private static bool ShowsPicture(string _art)
		{
			// Only enabled images count, so a hidden image with the same sprite does not satisfy
			// the check.
			return UnityEngine.Object.FindObjectsOfType<Image>().Any(i => i.enabled && i.sprite != null && i.sprite.name == _art);
		}

		/// <summary>The second player joins (or asks to join) through the game server.</summary>
		private static void Join(SecondClient _second, GuildRecord _guild)
		{
			// Requires state_code 1. Under AUTO the player becomes a member at once; under APPROVE
			// the request waits in Enrolls, as later tests check.
			Assert.Equal(1, _second.Send(1907, new System.Collections.Generic.Dictionary<string, object> { { "guild_id", _guild.Id }, { "invite_flag", 0 } }).GetInt("state_code"));
		}

		/// <summary>Opens the guild creation form and gives the guild a name.</summary>
		private static void NameANewGuild(Game _game, string _name)
		{
			// The steps go in this order: enter the guild scene, open the form, begin editing,
			// type, then ChangeGuildName to submit the name.
			EnterGuild(_game);
			_game.Player.Call("GuildMain.ShowGenerate");
			_game.Player.Call("GuildGenerateUIView.EditGuildName");
			_game.Typed("type guildGenerate/inputField " + _name);
			_game.Player.Call("GuildGenerateUIView.ChangeGuildName");
		}

		[Fact]
		public void CreatingAGuildMakesThePlayerItsMaster()
		{
			using (Game game = LogIn()) {
				NameANewGuild(game, "Knights");
				game.Player.Call("GuildGenerateUIView.ShowActivityPopup");
				// Gives the activity popup time to open before its choice is tapped.
				game.Player.RunFor(0.2f);
				game.Tap("Every day");
				// The emblem editor offers the server's emblem parts.
				game.Player.Call("GuildGenerateUIView.ShowEmblemPopup");
				Assert.True(game.Player.RunUntil(() => game.Player.Find<EmblemEditorUIView>() != null));
				// The editor's equipment list must equal the server's EmblemEquipments, in the
				// same order.
				Assert.Equal(GuildWorld.Of(game.Servers.World).EmblemEquipments, Wiring.Field<System.Collections.Generic.List<int>>(game.Player.Find<EmblemEditorUIView>(), "equipments"));
				// Part 0 is shown with the default guild icon and every other part with its
				// equipment icon.
				game.Await(() => GuildWorld.Of(game.Servers.World).EmblemEquipments.All(id => ShowsPicture(id == 0 ? "icon_guild_default" : "icon_equip_" + id)), "each part's picture");
				// A part of the skill tab, picked, shows on the form.
				game.Tap("Skill");
				game.Tap("icon_skill_10003");
				game.Tap("OK");
				Assert.True(game.Player.RunUntil(() => game.Player.Find<EmblemEditorUIView>() == null && ShowsPicture("icon_skill_10003")));
				game.Player.Call("GuildGenerateUIView.CreateGuild");
				game.See("The guild was created.");
				game.Ok();
				game.See("Player joined Knights.");

				GuildRecord guild = GuildWorld.Of(game.Servers.World).Guilds.Values.Single();
				Assert.Equal("Knights", guild.Name);
				Assert.Equal(1, guild.CfgActivity);
				// Only the skill part was picked, so the equipment part stays 0.
				Assert.Equal((0, 10003), (guild.EmblemEquipmentId, guild.EmblemSkillId));
				Assert.Equal(GuildRoleId.MASTER, guild.Member(Me(game).PlayerId).Role);
				Assert.True(game.ScreenShows("1/30"));
				Assert.Equal(GuildConst.ROLE.MASTER, GameManager.GetGuild().playerRole);
				game.Await(() => ShowsPicture("icon_guild_frame_skill") && ShowsPicture("icon_guild_frame_equip"), "the emblem's frames");
			}
		}

		[Fact]
		public void AGuildNameWithAnNgWordIsRefused()
		{
			using (Game game = LogIn()) {
				NameANewGuild(game, "badword club");
				game.Player.Call("GuildGenerateUIView.CreateGuild");

				game.See("The text has words that cannot be used.");
				// The refusal comes before anything is stored, so the server holds no guild.
				Assert.Empty(GuildWorld.Of(game.Servers.World).Guilds);
			}
		}

		[Fact]
		public void ANameRefusedForItsLengthLeavesTheShownNameToCreateTheGuildWith()
		{
			using (Game game = LogIn()) {
				NameANewGuild(game, "Knights of the long road");
				// The 24-character name is refused against the 16-character limit. Creating the
				// guild afterwards still succeeds with the name the form shows.
				game.See("Please use 16 characters or fewer.");
				game.Tap("OK");
				game.Player.Call("GuildGenerateUIView.CreateGuild");
				game.See("The guild was created.");
			}
		}

		[Fact]
		public void OwnGuildShowsItsMembersLevelAndActivity()
		{
			using (Game game = LogIn())
			using (SecondClient second = SecondClient.LogIn(game.Servers)) {
				GuildRecord guild = MakeGuild(game, Me(game), "Knights");
				Join(second, guild);
				EnterGuild(game);

				Assert.True(game.ScreenShows("Knights"));
				Assert.True(game.ScreenShows("Guild Lv 1"));
				// The second player's AUTO join is already counted, making two members.
				Assert.True(game.ScreenShows("2/30"));
				Assert.True(game.ScreenShows("Second joined Knights."));
				Assert.Equal("Second", MemberRow(second.PlayerId).data.name);
				Assert.Equal(Social.TotalPower(second.Player), MemberRow(second.PlayerId).data.totalPower);
				// A positive power keeps the equality above from passing with both sides zero.
				Assert.True(MemberRow(second.PlayerId).data.totalPower > 0);

				// Members sorted by role, the master first.
				game.Player.Call("GuildInformationUIView.OnButtonSort");
				// Each popup gets a short run so it opens before the next tap or call.
				game.Player.RunFor(0.2f);
				game.Tap("OrderByRole");
				game.Player.Call("GuildInformationUIView.PressChangeDesc");
				game.Player.RunFor(0.2f);
				GuildMembersListGenerator members = Wiring.Field<GuildMembersListGenerator>(game.Player.Find<GuildInformationUIView>(), "memberListGenerator");
				// With role order and the descending toggle pressed, the master, who is the app's
				// player, comes first.
				Assert.Equal(Me(game).PlayerId, members.GetMember(0).playerId);
				Assert.Equal(GuildMembersListGenerator.OrderField.ROLE, members.orderField);

				game.Player.Call("GuildInformationUIView.OnButtonRanking");
				Assert.True(game.Player.RunUntil(() => game.Scene == SceneManager.SceneId.RANKING));
			}
		}

		[Fact]
		public void AnotherGuildShowsItsSettingsAndABrokenUpOneSendsHome()
		{
			using (Game game = LogIn())
			using (SecondClient second = SecondClient.LogIn(game.Servers)) {
				GuildRecord guild = MakeGuild(game, second.Player, "Knights", GuildJoinRule.APPROVE);
				EnterGuild(game);

				game.Player.Call("GuildMain.ShowOtherInformation " + guild.Id);
				game.See("Friendly folk");
				Assert.True(game.ScreenShows("Needs approval"));
				Assert.True(game.ScreenShows("Ask to join"));

				// The guild is broken up on the server while the client still holds its page.
				// Reopening the page must report the break-up and send the player home.
				game.Servers.Change(w => { GuildWorld.Of(w).BreakUp(guild); return 0; });
				game.Player.Call("GuildMain.ShowOtherInformation " + guild.Id);
				game.See("This guild has been broken up.");
				game.Tap("OK");
				game.WaitFor(SceneManager.SceneId.HOME);
			}
		}

		[Fact]
		public void JoiningAnOpenGuildFromItsPageShowsItAsTheOwnGuild()
		{
			using (Game game = LogIn())
			using (SecondClient second = SecondClient.LogIn(game.Servers)) {
				GuildRecord guild = MakeGuild(game, second.Player, "Knights");
				EnterGuild(game);
				ShowOther(game, guild);
				game.See("Friendly folk");
				// Before the join, the other guild shows only its master.
				Assert.True(game.ScreenShows("1/30"));

				game.Player.Call("GuildInformationUIView.OnButtonRequest");
				game.Ok();
				game.See("You joined Knights.");
				game.Ok();
				// 2/30 shows once the own guild's page, now with two members, replaces the
				// other's; none of the other page's texts may remain.
				game.See("2/30");
				// The other guild's header and contents are gone.
				Assert.False(game.ScreenShows("1/30") || game.ScreenShows("Friendly folk") || game.ScreenShows("Cancel request"));
			}
		}

		[Fact]
		public void SearchFindsAGuildByNameAndTheRecommendedListShowsIt()
		{
			using (Game game = LogIn())
			using (SecondClient second = SecondClient.LogIn(game.Servers)) {
				MakeGuild(game, second.Player, "Knights");
				EnterGuild(game);
				game.Player.Call("GuildMain.ShowSearch");
				game.Player.RunFor(0.5f);
				GuildSearchUIView search = View<GuildSearchUIView>(game, "search");
				game.Typed("GuildSearchUIView.OnCheckGuildName");
				// A lower-case part of the name is enough to find Knights.
				game.Typed("type search/inputField knig");
				game.Typed("GuildSearchUIView.SearchGuild");
				Assert.True(game.Player.RunUntil(() => Wiring.Rows<GuildListUIView>().Any(r => r.data != null && r.data.name == "Knights")));
				// The master's name, Second, shows with the row that was found.
				Assert.True(game.ScreenShows("Second"));

				game.Typed("GuildSearchUIView.OnRecommendGuild");
				GuildsListGenerator recommended = Wiring.Field<GuildsListGenerator>(search, "generatorRecommend");
				// Polls until the recommendation list has data and a first entry, which must be
				// Knights, the only guild.
				Assert.True(game.Player.RunUntil(() => Wiring.Field<System.Collections.Generic.List<GuildData>>(recommended, "datas") != null && recommended.GetData(0) != null));
				Assert.Equal("Knights", recommended.GetData(0).name);
			}
		}

		[Fact]
		public void AskingToJoinAGuildAndTakingItBack()
		{
			using (Game game = LogIn())
			using (SecondClient second = SecondClient.LogIn(game.Servers)) {
				GuildRecord guild = MakeGuild(game, second.Player, "Knights", GuildJoinRule.APPROVE);
				EnterGuild(game);

				// The recommended guild's request button.
				game.Typed("GuildListUIView.OnRequest@Knights");
				game.See("Ask to join this guild?");
				game.Ok();
				game.See("You asked to join Knights.");
				Assert.Equal(new[] { Me(game).PlayerId }, guild.Enrolls);
				game.Ok();
				game.See("Cancel request");

				game.Typed("GuildListUIView.OnRequest@Knights");
				game.See("Cancel your join request?");
				game.Ok();
				Assert.True(game.Player.RunUntil(() => guild.Enrolls.Count == 0));
			}
		}

		[Fact]
		public void AskingToJoinWhileAnotherRequestWaitsMovesItAndAFullGuildRefuses()
		{
			using (Game game = LogIn())
			using (SecondClient second = SecondClient.LogIn(game.Servers))
			using (SecondClient third = SecondClient.LogIn(game.Servers, "Third")) {
				GuildRecord first = MakeGuild(game, second.Player, "Knights", GuildJoinRule.APPROVE);
				GuildRecord other = MakeGuild(game, third.Player, "Rangers", GuildJoinRule.APPROVE);
				// A waiting request to Knights is put on the server directly, so the client sees
				// it on entering.
				game.Servers.Change(w => { first.Enrolls.Add(Me(game).PlayerId); return 0; });
				EnterGuild(game);

				ShowOther(game, other);
				game.Player.Call("GuildInformationUIView.OnButtonRequest");
				game.Ok();
				game.See("You already asked to join Knights. Cancel that and ask here?");
				game.Ok();
				game.See("You asked to join Rangers.");
				game.Ok();
				// The client's list of requested guilds must move to Rangers as well, not just the
				// server's list.
				Assert.True(game.Player.RunUntil(() => game.Player.Find<GuildMain>().enrollGuildIds.Contains(other.Id)));
				Assert.Empty(first.Enrolls);
				Assert.Equal(new[] { Me(game).PlayerId }, other.Enrolls);

				// With a cap of one, Knights, which holds just its master, counts as full.
				game.Servers.Change(w => GuildWorld.Of(w).MaxMembers = 1);
				ShowOther(game, first);
				game.Player.Call("GuildInformationUIView.OnButtonRequest");
				game.Ok();
				game.See("This guild is full.");
			}
		}

		[Fact]
		public void AMemberLeavesButTheMasterMayNot()
		{
			using (Game game = LogIn())
			using (SecondClient second = SecondClient.LogIn(game.Servers)) {
				GuildRecord guild = MakeGuild(game, second.Player, "Knights");
				game.Servers.Change(w => { GuildWorld.Of(w).Join(guild, w.FindPlayer(Me(game).PlayerId), GuildRoleId.MEMBER); return 0; });
				EnterGuild(game);

				game.Player.Call("GuildInformationUIView.OnButtonInformation");
				game.Player.Call("GuildDetailUIView.OnLeaveGuild");
				game.See("Leave the guild?");
				game.Ok();
				game.See("You left the guild.");
				// After leaving, the player has no guild on the server and no member entry in
				// Knights.
				Assert.Equal(0, Me(game).GuildId);
				Assert.Null(guild.Member(Me(game).PlayerId));

				// The master's own 1910 is refused with GuildState.ERROR.
				Assert.Equal(GuildState.ERROR, second.Send(1910).GetInt("state_code"));
			}
		}

		[Fact]
		public void TheMasterApprovesOneJoinRequestAndTurnsAnotherAway()
		{
			using (Game game = LogIn())
			using (SecondClient second = SecondClient.LogIn(game.Servers))
			using (SecondClient third = SecondClient.LogIn(game.Servers, "Third")) {
				GuildRecord guild = MakeGuild(game, Me(game), "Knights", GuildJoinRule.APPROVE);
				Join(second, guild);
				Join(third, guild);
				EnterGuild(game);
				// Both requests made under the APPROVE rule are waiting, and the client knows the
				// count on entry.
				Assert.Equal(2, GameManager.GetGuild().enrollNum);

				game.Player.Call("GuildInformationUIView.OnButtonManagement");
				game.Player.Call("GuildManageUIView.OnJoinRequest");
				// Waits for the third player's row so both requests are listed before either is
				// acted on.
				Assert.True(game.Player.RunUntil(() => Wiring.Rows<GuildMemberUIView>().Any(r => r.data != null && r.data.playerId == third.PlayerId)));
				game.Typed("GuildMemberUIView.OnApprovalAction@" + second.Player.Name);
				game.See("Let Second join the guild?");
				game.Ok();
				game.See("The player joined the guild.");
				Assert.Equal(guild.Id, second.Player.GuildId);

				game.Typed("GuildMemberUIView.OnDenialAction@" + third.Player.Name);
				game.See("Turn down Third's request?");
				game.Ok();
				// Turning a request down removes it on the server and lowers the client's count to
				// zero, without giving the third player a guild.
				Assert.True(game.Player.RunUntil(() => guild.Enrolls.Count == 0 && GameManager.GetGuild().enrollNum == 0));
				Assert.Equal(0, third.Player.GuildId);
				Assert.True(game.Player.RunUntil(() => !game.ScreenShows("Third")), "the turned-down request's row stays");
			}
		}

		[Fact]
		public void TheMasterChangesTheGuildSettings()
		{
			using (Game game = LogIn())
			using (SecondClient second = SecondClient.LogIn(game.Servers)) {
				GuildRecord guild = MakeGuild(game, Me(game), "Knights", GuildJoinRule.APPROVE);
				// A skill emblem set beforehand makes the editor open on its skill tab.
				guild.EmblemSkillId = 10002;
				Join(second, guild);
				EnterGuild(game);
				game.Player.Call("GuildInformationUIView.OnButtonManagement");

				// The editor opens on the skill emblem; a part of the equipment tab replaces it.
				game.Player.Call("GuildManageUIView.ShowEmblemPopup");
				game.Tap("Equipment");
				game.Tap("icon_equip_500002");
				game.Tap("OK");
				// Picking an equipment part clears the skill part to 0, so the emblem holds only
				// one of the two.
				Assert.True(game.Player.RunUntil(() => (guild.EmblemEquipmentId, guild.EmblemSkillId) == (500002, 0)));

				game.Player.Call("GuildManageUIView.EditGuildName");
				game.Typed("type inputFieldForGuildName Night Knights");
				game.Player.Call("GuildManageUIView.FinishEditGuildName");
				Assert.True(game.Player.RunUntil(() => guild.Name == "Night Knights"));

				game.Player.Call("GuildManageUIView.ShowActivityPopup");
				game.Player.RunFor(0.2f);
				game.Tap("Often");
				// The shown choice Often is stored as GuildConst.ACTIVITY.SOSO.
				Assert.True(game.Player.RunUntil(() => guild.CfgActivity == (int)GuildConst.ACTIVITY.SOSO));
				// Gives the client time to pick up the new name before its copy is checked.
				game.Player.RunFor(0.5f);
				Assert.Equal("Night Knights", GameManager.GetGuild().playerGuild.name);
				Assert.True(game.ScreenShows("Often"));

				// A new join rule turns the waiting players away.
				game.Player.Call("GuildManageUIView.ShowJoinRulePopup");
				game.Player.RunFor(0.2f);
				game.Tap("Anyone can join");
				// Second's request is still waiting under the APPROVE rule, so the switch asks to
				// clear it; after OK the waiting list is empty.
				game.See("Remove this player from the waiting list?");
				game.Ok();
				Assert.True(game.Player.RunUntil(() => guild.CfgJoinRule == GuildJoinRule.AUTO));
				Assert.Empty(guild.Enrolls);
			}
		}

		[Fact]
		public void OnlyTheMasterMayChangeTheSettings()
		{
			using (Game game = LogIn())
			using (SecondClient second = SecondClient.LogIn(game.Servers)) {
				GuildRecord guild = MakeGuild(game, second.Player, "Knights");
				game.Servers.Change(w => { GuildWorld.Of(w).Join(guild, w.FindPlayer(Me(game).PlayerId), GuildRoleId.SUB_MASTER); return 0; });
				EnterGuild(game);
				game.Player.Call("GuildInformationUIView.OnButtonManagement");
				game.Player.Call("GuildManageUIView.ShowChatPopup");
				// A sub master is refused as well, because the message names the master alone.
				game.See("Only the guild master can change this.");

				Assert.Equal(GuildState.ERROR, Send1906(game, second, guild));
			}
		}

		private static int Send1906(Game _game, SecondClient _asMember, GuildRecord _guild)
		{
			// Drops the second player, the guild's master, to MEMBER first, so the 1906 below is
			// checked as sent by a plain member.
			_game.Servers.Change(w => { GuildWorld.Of(w).SetRole(_guild, _asMember.Player, GuildRoleId.MEMBER); return 0; });
			return _asMember.Send(1906, new System.Collections.Generic.Dictionary<string, object> { { "name", "Taken" } }).GetInt("state_code");
		}

		[Fact]
		public void TheMasterBreaksTheGuildUp()
		{
			using (Game game = LogIn())
			using (SecondClient second = SecondClient.LogIn(game.Servers)) {
				GuildRecord guild = MakeGuild(game, Me(game), "Knights");
				Join(second, guild);
				EnterGuild(game);
				game.Player.Call("GuildInformationUIView.OnButtonManagement");
				game.Player.Call("GuildManageUIView.OnBreakUp");
				game.See("Break up the guild?");
				game.Ok();
				game.See("This cannot be undone. Really break up the guild?");
				game.Ok();
				game.See("The guild was broken up.");
				game.Ok();

				// With no guild left, the scene falls back to its RECOMMEND state.
				Assert.True(game.Player.RunUntil(() => game.Player.Find<GuildMain>().state == GuildMain.State.RECOMMEND));
				Assert.Empty(GuildWorld.Of(game.Servers.World).Guilds);
				Assert.Equal(0, second.Player.GuildId);
				Assert.Null(GameManager.GetGuild().playerGuild);
			}
		}

		[Fact]
		public void TheMasterGivesARoleThenHandsOverTheMasterRole()
		{
			using (Game game = LogIn())
			using (SecondClient second = SecondClient.LogIn(game.Servers)) {
				GuildRecord guild = MakeGuild(game, Me(game), "Knights");
				Join(second, guild);
				EnterGuild(game);

				game.Typed("GuildMemberUIView.OnRoleAction@" + second.Player.Name);
				game.Player.RunFor(0.2f);
				// The role name contains a space, so it is quoted for Typed.
				game.Typed("GuildRoleListUIView.OnGive@\"Sub master\"");
				game.Tap("OK");
				game.See("The role was given.");
				Assert.Equal(GuildRoleId.SUB_MASTER, guild.Member(second.PlayerId).Role);
				game.Ok();

				game.Typed("GuildRoleListUIView.OnChange@Master");
				game.Tap("OK");
				game.See("Are you sure?");
				game.Ok();
				game.See("The role was changed.");
				Assert.Equal(GuildRoleId.MASTER, guild.Member(second.PlayerId).Role);
				// Handing over swaps the roles, so the old master becomes a plain member.
				Assert.Equal(GuildRoleId.MEMBER, guild.Member(Me(game).PlayerId).Role);
				Assert.True(game.Player.RunUntil(() => GameManager.GetGuild().playerRole == GuildConst.ROLE.MEMBER));
			}
		}

		[Fact]
		public void TheMasterRemovesAMember()
		{
			using (Game game = LogIn())
			using (SecondClient second = SecondClient.LogIn(game.Servers)) {
				GuildRecord guild = MakeGuild(game, Me(game), "Knights");
				Join(second, guild);
				EnterGuild(game);

				game.Typed("GuildMemberUIView.OnRoleAction@" + second.Player.Name);
				game.Player.RunFor(0.2f);
				game.Player.Call("GuildRoleUIView.OnRemoveMember");
				game.See("Remove this member from the guild?");
				game.Ok();
				game.See("The member was removed.");
				Assert.Equal(0, second.Player.GuildId);
				// The client's copy drops the removed member, leaving only the master.
				Assert.Equal(1, GameManager.GetGuild().playerGuild.members.Count);
				Assert.Equal(GuildConst.ROLE.MASTER, GameManager.GetGuild().playerRole);
			}
		}

		[Fact]
		public void CheeringAMemberGivesStaminaOncePerMemberADay()
		{
			using (Game game = LogIn())
			using (SecondClient second = SecondClient.LogIn(game.Servers)) {
				GuildRecord guild = MakeGuild(game, second.Player, "Knights");
				game.Servers.Change(w => {
					GameServer.Player me = w.FindPlayer(Me(game).PlayerId);
					GuildWorld.Of(w).Join(guild, me, GuildRoleId.MEMBER);
					me.Stamina = 5;
					return 0;
				});
				// The app learns of the lower stamina at its next start.
				game.Restart();
				game.Player.RunFor(0.5f);
				game.Player.Call("StartMain.OnStartButton");
				game.WaitFor(SceneManager.SceneId.HOME);
				EnterGuild(game);

				game.Typed("GuildMemberUIView.OnCheerAction@" + second.Player.Name);
				game.See("4/5");
				// One cheer raised stamina from 5 to 15, on server and client.
				Assert.Equal(15, Me(game).Stamina);
				Assert.Equal(15, GameManager.GetPlayer().stamina);

				game.Typed("GuildMemberUIView.OnCheerAction@" + second.Player.Name);
				game.See("You already cheered this member today.");

				System.Collections.Generic.Dictionary<string, object> cheer = new System.Collections.Generic.Dictionary<string, object> { { "target_player_id", Me(game).PlayerId } };
				Assert.Equal(1, second.Send(1913, cheer).GetInt("state_code"));
				// Each direction is counted separately: the second player's first cheer of this
				// player succeeds even though this player already cheered the second, and its
				// repeat is refused.
				Assert.Equal(GuildState.CHEER_ALREADY, second.Send(1913, cheer).GetInt("state_code"));
			}
		}

		[Fact]
		public void TheActivityLogListsWhatHappened()
		{
			using (Game game = LogIn())
			using (SecondClient second = SecondClient.LogIn(game.Servers)) {
				GuildRecord guild = MakeGuild(game, Me(game), "Knights");
				Join(second, guild);
				// The second player's 1910, sent as a member, succeeds and becomes the newest log
				// entry.
				Assert.Equal(1, second.Send(1910).GetInt("state_code"));
				EnterGuild(game);

				game.Player.Call("GuildInformationUIView.OnTopics");
				game.Player.RunFor(0.2f);
				GuildActivityListUIView log = game.Player.Find<GuildActivityListUIView>();
				// Entries run newest first: the 1910 leave, the second player's join, then the
				// creator's join when the guild was made.
				Assert.Equal("Second left the guild.", log.GetAcitvityLog(0).message);
				Assert.Equal("Second joined Knights.", log.GetAcitvityLog(1).message);
				Assert.Equal("Player joined Knights.", log.GetAcitvityLog(2).message);
				// A null fourth entry shows there are exactly three.
				Assert.Null(log.GetAcitvityLog(3));
			}
		}

		[Fact]
		public void AMemberTakesTheMasterRoleFromAMasterLongAway()
		{
			using (Game game = LogIn())
			using (SecondClient second = SecondClient.LogIn(game.Servers)) {
				GuildRecord guild = JoinAMasterLongAway(game, second);
				// OK on the offer makes the player master and drops the away master to member.
				game.Tap("OK");
				game.See("The guild master was changed.");
				Assert.Equal(GuildRoleId.MASTER, guild.Member(Me(game).PlayerId).Role);
				Assert.Equal(GuildRoleId.MEMBER, guild.Member(second.PlayerId).Role);
			}
		}

		[Fact]
		public void AMemberWhoTicksTheBoxIsNotAskedAgainToday()
		{
			using (Game game = LogIn())
			using (SecondClient second = SecondClient.LogIn(game.Servers)) {
				GuildRecord guild = JoinAMasterLongAway(game, second);
				game.Tap("Don't show again today");
				game.Tap("Cancel");

				game.Typed("HomeMainMenu.PressToHome");
				game.WaitFor(SceneManager.SceneId.HOME);
				EnterGuild(game);
				game.See("Knights");
				// Two seconds give the offer time to appear if it were going to.
				game.Player.RunFor(2f);
				Assert.False(game.ScreenShows("The guild master has not played for 14 days. Become the new master?"));
				// Cancelling left the away master in place.
				Assert.Equal(GuildRoleId.MASTER, guild.Member(second.PlayerId).Role);
			}
		}

		[Fact]
		public void TheGuildShopIsShopSeven()
		{
			using (Game game = LogIn()) {
				EnterGuild(game);
				game.Player.Call("GuildMain.PressShopButton");
				game.WaitFor(SceneManager.SceneId.SHOP);
				// Polls until rows have loaded and every one has sellContentId 2.
				Assert.True(game.Player.RunUntil(() => game.ShopRows().Any() && game.ShopRows().All(r => r.Item.sellContentId == 2)));
				// The shop scene was opened with the scene data 7.
				Assert.Equal(7, SceneManager.Instance.LoadSceneData(SceneManager.SceneId.SHOP));
			}
		}
	}
}
