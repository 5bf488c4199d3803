// Stands in for the game server's HOME screen checks: banners, login bonus, present box,
// news, lending and arena notices.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	internal static class HomeHandlers
	{
		/// <summary>Presents on one page of the box.</summary>
		public const int PRESENTS_PER_PAGE = 20;

		/// <summary>Comment of the stash table that a login bonus present carries ("Login bonus.").</summary>
		public const int COMMENT_LOGIN_BONUS = 2;

		/// <summary>Comments of the presents of a co-op first meeting, of lending a character and of the arena's daily reward.</summary>
		public const int COMMENT_FIRST_MEET = 4;
		public const int COMMENT_RENTAL_REWARD = 5;
		public const int COMMENT_ARENA_REWARD = 6;

		/// <summary>
		/// 2401 {} -> {banner: native list of {resources_id, sort, end_at (Unix seconds), url_scheme}}:
		/// the banners of Data/banners.json that have started and not ended.
		/// </summary>
		[Packet(2401)]
		private static Dictionary<string, object> BannerTop(Session _session, Dictionary<string, object> _request)
		{
			long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			List<object> banners = new List<object>();
			foreach (Dictionary<string, object> row in PlayerCoreData.Rows(_session.World, "banners.json")) {
				long startAt = PlayerCoreData.UnixTime(row.GetString("start_at"));
				long endAt = PlayerCoreData.UnixTime(row.GetString("end_at"));
				if (now < startAt || endAt < now) {
					continue;
				}
				banners.Add(new Dictionary<string, object> {
					{ "resources_id", row.GetInt("resources_id") },
					{ "sort", row.GetInt("sort") },
					{ "end_at", endAt },
					{ "url_scheme", row.GetString("url_scheme") },
				});
			}
			return new Dictionary<string, object> { { "banner", banners } };
		}

		/// <summary>
		/// 1401 {} -> {loop_login_bonus_list: JSON array of {content_type, content_id, content_amount,
		/// count (day), obtained (1/0)}, once_login_bonus_list: JSON array of the one-time bonuses
		/// given now {content_type, content_id, content_amount, comment_text}, current_count: today's
		/// day, only when today's bonus is given by this request}. The first request of a day (the
		/// account's time zone) takes the next day of the loop (Data/login_bonus.json) and puts its
		/// reward, and any one-time bonus not given yet, in the present box.
		/// </summary>
		[Packet(1401)]
		private static Dictionary<string, object> LoginBonus(Session _session, Dictionary<string, object> _request)
		{
			Player player = _session.Player;
			List<Dictionary<string, object>> loop = PlayerCoreData.Rows(_session.World, "login_bonus.json", "loop");
			List<Dictionary<string, object>> once = PlayerCoreData.Rows(_session.World, "login_bonus.json", "once");
			Dictionary<string, object> reply = new Dictionary<string, object>();

			string today = PlayerCoreData.LocalDate(_session.Account);
			bool isNew = player.LoginBonusDate != today && loop.Count > 0;
			List<object> onceGiven = new List<object>();
			if (isNew) {
				player.LoginBonusCount = player.LoginBonusCount % loop.Count + 1;
				player.LoginBonusDate = today;
				long expiredAt = DateTimeOffset.UtcNow.AddDays(PlayerCoreData.PRESENT_DAYS).ToUnixTimeSeconds();
				player.AddPresent(Content.FromRow(loop[player.LoginBonusCount - 1]), COMMENT_LOGIN_BONUS, null, expiredAt);
				for (int i = 0; i < once.Count; i++) {
					if (!player.OnceLoginBonusesTaken.Add(i)) {
						continue;
					}
					player.AddPresent(Content.FromRow(once[i]), 0, once[i].GetString("comment_text"), expiredAt);
					onceGiven.Add(new Dictionary<string, object> {
						{ "content_type", once[i].GetInt("content_type") },
						{ "content_id", once[i].GetInt("content_id") },
						{ "content_amount", once[i].GetInt("content_amount") },
						{ "comment_text", once[i].GetString("comment_text", string.Empty) },
					});
				}
				reply["current_count"] = player.LoginBonusCount;
			}

			List<object> days = new List<object>();
			for (int i = 0; i < loop.Count; i++) {
				int day = i + 1;
				// Today's day is marked by the client's stamp, so it is not "obtained" yet.
				bool obtained = isNew ? day < player.LoginBonusCount : day <= player.LoginBonusCount;
				days.Add(new Dictionary<string, object> {
					{ "content_type", loop[i].GetInt("content_type") },
					{ "content_id", loop[i].GetInt("content_id") },
					{ "content_amount", loop[i].GetInt("content_amount") },
					{ "count", day },
					{ "obtained", obtained ? 1 : 0 },
				});
			}
			reply["loop_login_bonus_list"] = Json.Serialize(days);
			reply["once_login_bonus_list"] = Json.Serialize(onceGiven);
			return reply;
		}

		/// <summary>1307 {} -> {is_notice: 1 while a lending reward (1305 gives it to the lender) waits in the present box}</summary>
		[Packet(1307)]
		private static Dictionary<string, object> RentalRewardNotice(Session _session, Dictionary<string, object> _request)
		{
			return new Dictionary<string, object> { { "is_notice", _session.Player.Presents.Any(p => p.CommentId == COMMENT_RENTAL_REWARD) ? 1 : 0 } };
		}

		/// <summary>1811 {} -> {notice: the arena rewards waiting in the present box}; state 204 (no content) when none waits.</summary>
		[Packet(1811)]
		private static Dictionary<string, object> ArenaNotice(Session _session, Dictionary<string, object> _request)
		{
			int notice = _session.Player.Presents.Count(p => p.CommentId == COMMENT_ARENA_REWARD);
			return notice == 0 ? new Dictionary<string, object> { { "state_code", 204 } } : new Dictionary<string, object> { { "notice", notice } };
		}

		/// <summary>
		/// 1813 {} -> {}: the first request of a day (the account's time zone) by a player with an
		/// arena ranking puts the day's reward of that ranking (Data/arena.json daily_rewards: the
		/// first row whose ranking_to it reaches) in the present box.
		/// </summary>
		[Packet(1813)]
		private static Dictionary<string, object> ArenaDailyRank(Session _session, Dictionary<string, object> _request)
		{
			Player player = _session.Player;
			string today = PlayerCoreData.LocalDate(_session.Account);
			Dictionary<string, object> reward = PlayerCoreData.Rows(_session.World, "arena.json", "daily_rewards").FirstOrDefault(r => player.ArenaRanking <= r.GetInt("ranking_to"));
			if (player.ArenaRanking > 0 && player.ArenaRewardDate != today && reward != null) {
				player.ArenaRewardDate = today;
				player.AddPresent(Content.FromRow(reward), COMMENT_ARENA_REWARD, null, DateTimeOffset.UtcNow.AddDays(PlayerCoreData.PRESENT_DAYS).ToUnixTimeSeconds());
			}
			return new Dictionary<string, object>();
		}

		/// <summary>
		/// 1501 {page} -> {inbox_count, max_page, inbox: JSON array of the page's presents
		/// (Present.ToJson)}, oldest first, 20 a page; expired presents are dropped first.
		/// </summary>
		[Packet(1501)]
		private static Dictionary<string, object> Inbox(Session _session, Dictionary<string, object> _request)
		{
			Player player = _session.Player;
			long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			player.Presents.RemoveAll(p => 0 < p.ExpiredAt && p.ExpiredAt <= now);

			int maxPage = Math.Max(1, (player.Presents.Count + PRESENTS_PER_PAGE - 1) / PRESENTS_PER_PAGE);
			int page = Math.Min(Math.Max(1, _request.GetInt("page", 1)), maxPage);
			List<object> inbox = new List<object>();
			for (int i = (page - 1) * PRESENTS_PER_PAGE; i < player.Presents.Count && i < page * PRESENTS_PER_PAGE; i++) {
				inbox.Add(player.Presents[i].ToJson());
			}
			return new Dictionary<string, object> {
				{ "inbox_count", player.Presents.Count },
				{ "max_page", maxPage },
				{ "inbox", Json.Serialize(inbox) },
			};
		}

		/// <summary>
		/// 1502 {inbox_id} -> {received: JSON array of the present, converted: [], player}; the
		/// present leaves the box and its content is given. State 2 for a present not in the box or
		/// a content that cannot be given; 209 (gems), 204 (stamina), 219 (equipment box) when the
		/// content would pass a limit (the present stays).
		/// </summary>
		[Packet(1502)]
		private static Dictionary<string, object> InboxGet(Session _session, Dictionary<string, object> _request)
		{
			long id = _request.GetLong("inbox_id");
			Present present = _session.Player.Presents.Find(p => p.Id == id);
			if (present == null) {
				return new Dictionary<string, object> { { "state_code", Contents.STATE_NOT_GIVEN }, { "error", "no such present" } };
			}
			return Receive(_session, new List<Present> { present });
		}

		/// <summary>
		/// 1503 {} -> as 1502 for every present of the box that can be given; those a limit stops
		/// stay. When none can be given, the state is the first limit's code.
		/// </summary>
		[Packet(1503)]
		private static Dictionary<string, object> InboxGetAll(Session _session, Dictionary<string, object> _request)
		{
			return Receive(_session, new List<Present>(_session.Player.Presents));
		}

		private static Dictionary<string, object> Receive(Session _session, List<Present> _presents)
		{
			Player player = _session.Player;
			Dictionary<string, object> reply = new Dictionary<string, object>();
			List<object> received = new List<object>();
			int firstRefusal = Contents.STATE_OK;
			foreach (Present present in _presents) {
				int state = Contents.Grant(_session, present.Content, reply);
				if (state != Contents.STATE_OK) {
					if (firstRefusal == Contents.STATE_OK) {
						firstRefusal = state;
					}
					continue;
				}
				player.Presents.Remove(present);
				received.Add(present.ToJson());
			}
			if (received.Count == 0 && firstRefusal != Contents.STATE_OK) {
				return new Dictionary<string, object> { { "state_code", firstRefusal } };
			}
			reply["received"] = Json.Serialize(received);
			reply["converted"] = new List<object>();
			reply["player"] = PlayerHandlers.PlayerJson(player);
			return reply;
		}

		/// <summary>
		/// 211 {} -> {read_time: when the player last opened the news, latest_time: the newest news of
		/// Data/news.json}, Unix seconds.
		/// </summary>
		[Packet(211)]
		private static Dictionary<string, object> InfoLatest(Session _session, Dictionary<string, object> _request)
		{
			long latest = 0;
			foreach (Dictionary<string, object> news in PlayerCoreData.Rows(_session.World, "news.json")) {
				latest = Math.Max(latest, PlayerCoreData.UnixTime(news.GetString("published_at")));
			}
			return new Dictionary<string, object> { { "read_time", _session.Player.NewsReadTime }, { "latest_time", latest } };
		}

		/// <summary>212 {} -> {read_time}: the player has read the news now.</summary>
		[Packet(212)]
		private static Dictionary<string, object> SetInfoLatest(Session _session, Dictionary<string, object> _request)
		{
			_session.Player.NewsReadTime = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			return new Dictionary<string, object> { { "read_time", _session.Player.NewsReadTime } };
		}

		/// <summary>2201 {} -> {event: native list of {event_id, category, resources_id}}: the events of Data/events.json that have started and not ended.</summary>
		[Packet(2201)]
		private static Dictionary<string, object> EventTop(Session _session, Dictionary<string, object> _request)
		{
			List<object> events = new List<object>();
			foreach (Dictionary<string, object> row in OpenEvents(_session.World)) {
				events.Add(new Dictionary<string, object> {
					{ "event_id", row.GetInt("event_id") },
					{ "category", row.GetInt("category") },
					{ "resources_id", row.GetInt("resources_id") },
				});
			}
			return new Dictionary<string, object> { { "event", events } };
		}

		/// <summary>The rows of Data/events.json whose start_at..end_at holds now.</summary>
		public static IEnumerable<Dictionary<string, object>> OpenEvents(World _world)
		{
			long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			return PlayerCoreData.Rows(_world, "events.json").Where(row => PlayerCoreData.UnixTime(row.GetString("start_at")) <= now && now <= PlayerCoreData.UnixTime(row.GetString("end_at")));
		}
	}
}
