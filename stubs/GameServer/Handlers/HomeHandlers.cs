// Stands in for the game server's HOME screen checks: banners, login bonus, missions, present box,
// news, lending and arena notices.
using System.Collections.Generic;

namespace GameServer
{
	internal static class HomeHandlers
	{
		/// <summary>2401 {} -> {banner: native list of {resources_id, sort, end_at, url_scheme}}</summary>
		[Packet(2401)]
		private static Dictionary<string, object> BannerTop(Session _session, Dictionary<string, object> _request)
		{
			return new Dictionary<string, object> { { "banner", new List<object>() } };
		}

		/// <summary>1401 {} -> {loop_login_bonus_list, once_login_bonus_list (JSON arrays), current_count}; nothing new today.</summary>
		[Packet(1401)]
		private static Dictionary<string, object> LoginBonus(Session _session, Dictionary<string, object> _request)
		{
			return new Dictionary<string, object>();
		}

		/// <summary>2602 {} -> {clear_achievement_ids: native list}</summary>
		[Packet(2602)]
		private static Dictionary<string, object> ClearedMissions(Session _session, Dictionary<string, object> _request)
		{
			return new Dictionary<string, object> { { "clear_achievement_ids", new List<object>() } };
		}

		/// <summary>1307 {} -> {is_notice: 1 when lending rewards wait}</summary>
		[Packet(1307)]
		private static Dictionary<string, object> RentalRewardNotice(Session _session, Dictionary<string, object> _request)
		{
			return new Dictionary<string, object> { { "is_notice", 0 } };
		}

		/// <summary>1811 {} -> state 204 (no content) when no arena reward waits, else {notice}</summary>
		[Packet(1811)]
		private static Dictionary<string, object> ArenaNotice(Session _session, Dictionary<string, object> _request)
		{
			return new Dictionary<string, object> { { "state_code", 204 } };
		}

		/// <summary>1813 {} -> the arena's daily reward rank</summary>
		[Packet(1813)]
		private static Dictionary<string, object> ArenaDailyRank(Session _session, Dictionary<string, object> _request)
		{
			return new Dictionary<string, object>();
		}

		/// <summary>1501 {page} -> {inbox_count, max_page, inbox}</summary>
		[Packet(1501)]
		private static Dictionary<string, object> Inbox(Session _session, Dictionary<string, object> _request)
		{
			return new Dictionary<string, object> {
				{ "inbox_count", 0 },
				{ "max_page", 1 },
				{ "inbox", Json.Serialize(new List<object>()) },
			};
		}

		/// <summary>211 {} -> {read_time, latest_time} of the news</summary>
		[Packet(211)]
		private static Dictionary<string, object> InfoLatest(Session _session, Dictionary<string, object> _request)
		{
			return new Dictionary<string, object> { { "read_time", 0L }, { "latest_time", 0L } };
		}

		/// <summary>2201 {} -> {event: native list of {event_id, category, resources_id}}; empty when no event is open</summary>
		[Packet(2201)]
		private static Dictionary<string, object> EventTop(Session _session, Dictionary<string, object> _request)
		{
			return new Dictionary<string, object> { { "event", new List<object>() } };
		}
	}
}
