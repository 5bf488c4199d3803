// Stands in for the game server's gacha packets: 702 the open categories with their gachas and the
// player's free rolls, 703 a roll (price, draws from the pool, what was drawn given to the player).
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	internal static class GachaHandlers
	{
		/// <summary>State of 703 when the gacha behind the button has ended (or never was).</summary>
		public const int STATE_FINISHED = 702;

		/// <summary>State of 703 when the category is out of its period.</summary>
		public const int STATE_OUT_OF_PERIOD = 701;

		/// <summary>State of 703 when the draws would not fit in the equipment box.</summary>
		public const int STATE_EQUIPMENT_FULL = 710;

		/// <summary>States of a price the player cannot pay (as the shop answers them).</summary>
		public const int STATE_NOT_ENOUGH_MANA = 205;
		public const int STATE_NOT_ENOUGH_GEM = 208;

		/// <summary>702 {} -> {gacha_info: JSON object of the open categories by id}</summary>
		[Packet(702)]
		private static Dictionary<string, object> GachaInfoList(Session _session, Dictionary<string, object> _request)
		{
			DateTime now = DateTime.UtcNow;
			Dictionary<string, object> info = new Dictionary<string, object>();
			foreach (GachaCategory category in GachaCatalog.Of(_session.World).Categories.Where(c => c.IsOpen(now))) {
				info[category.CategoryId.ToString()] = CategoryJson(_session, category, now);
			}
			return new Dictionary<string, object> { { "gacha_info", Json.Serialize(info) } };
		}

		/// <summary>
		/// 703 {gacha_category_id, gacha_id, button_id} -> {result: JSON list of {type, id,
		/// sequence_id, is_new}, player, and the characters, equipments and items that changed}
		/// </summary>
		[Packet(703)]
		private static Dictionary<string, object> GachaPlay(Session _session, Dictionary<string, object> _request)
		{
			DateTime now = DateTime.UtcNow;
			Player player = _session.Player;
			GachaCatalog catalog = GachaCatalog.Of(_session.World);
			GachaCategory category = catalog.FindCategory(_request.GetInt("gacha_category_id"));
			GachaDefinition gacha = category == null ? null : category.Gachas.FirstOrDefault(g => g.ButtonId == _request.GetInt("button_id"));
			if (gacha == null || gacha.GachaId != _request.GetInt("gacha_id")) {
				return State(STATE_FINISHED);
			}
			if (!category.IsOpen(now)) {
				return State(STATE_OUT_OF_PERIOD);
			}
			if (gacha.DrawsEquipment && player.EquipmentMax < GachaGrants.EquipmentCount(player) + gacha.RollingCount) {
				return State(STATE_EQUIPMENT_FULL);
			}

			// A due free roll costs nothing; otherwise the price is paid in full.
			if (player.IsFreeRollDue(gacha, now)) {
				GachaCounter counter = player.GachaCounterOf(gacha, now);
				counter.FreeUsed++;
				counter.LastFreeAt = now;
			}
			else if (gacha.ContentType == GachaCatalog.CONTENT_MANA) {
				if (player.Mana < gacha.ContentAmount) {
					return State(STATE_NOT_ENOUGH_MANA);
				}
				player.Mana -= gacha.ContentAmount;
			}
			else if (gacha.ContentType == GachaCatalog.CONTENT_GEM) {
				if (player.GemFree + player.GemPaid < gacha.ContentAmount) {
					return State(STATE_NOT_ENOUGH_GEM);
				}
				SpendGems(player, gacha.ContentAmount);
			}

			GachaGrants grants = new GachaGrants(_session);
			List<object> result = new List<object>();
			for (int i = 0; i < gacha.RollingCount; i++) {
				result.Add(grants.Give(catalog.Draw(gacha.Pool)));
			}
			Missions.Progress(_session, "gacha");

			Dictionary<string, object> reply = grants.ChangedModels();
			reply["result"] = Json.Serialize(result);
			reply["player"] = PlayerHandlers.PlayerJson(player);
			return reply;
		}

		/// <summary>Free gems go first, then paid ones.</summary>
		public static void SpendGems(Player _player, int _amount)
		{
			int free = Math.Min(_player.GemFree, _amount);
			_player.GemFree -= free;
			_player.GemPaid -= _amount - free;
		}

		private static Dictionary<string, object> State(int _stateCode)
		{
			return new Dictionary<string, object> { { "state_code", _stateCode } };
		}

		private static Dictionary<string, object> CategoryJson(Session _session, GachaCategory _category, DateTime _now)
		{
			Dictionary<string, object> display = _category.Display;
			List<object> appeals = (List<object>)display["appeals"];
			// The masters of what the banner features and of what the line-up lists.
			IEnumerable<object> shown = appeals.Concat((List<object>)display["display_contents"]);
			Dictionary<string, object> json = new Dictionary<string, object> {
				{ "gacha_category_id", _category.CategoryId },
				{ "layout_number", display.GetInt("layout_number") },
				{ "sort", display.GetInt("sort") },
				{ "button_image_name", display.GetString("button_image_name") },
				{ "banner_object_name", display.GetString("banner_object_name") },
				{ "balloon_type", display.GetInt("balloon_type") },
				{ "remain_time", _category.CloseAt == null ? 0 : Math.Max(0, (int)Math.Ceiling((_category.CloseAt.Value - _now).TotalSeconds)) },
				{ "full_time_flag", _category.CloseAt == null ? 1 : 0 },
				{ "appeals", appeals },
				{ "characters_master", GachaGrants.Masters(_session.Player, shown, GachaCatalog.CONTENT_CHARACTER) },
				{ "equipments_master", GachaGrants.Masters(_session.Player, shown, GachaCatalog.CONTENT_EQUIPMENT) },
				{ "display_contents", display["display_contents"] },
			};
			List<object> gachas = new List<object>();
			foreach (GachaDefinition gacha in _category.Gachas) {
				GachaCounter counter = _session.Player.GachaCounterOf(gacha, _now);
				gachas.Add(new Dictionary<string, object> {
					{ "button_id", gacha.ButtonId },
					{ "gacha_id", gacha.GachaId },
					{ "master", new Dictionary<string, object> {
						{ "content_type", gacha.ContentType },
						{ "content_id", gacha.ContentId },
						{ "content_amount", gacha.ContentAmount },
						{ "free_count", gacha.FreeCount },
						{ "rolling_count", gacha.RollingCount },
						{ "is_limited_free_count", gacha.IsLimitedFreeCount ? 1 : 0 },
					} },
					{ "counter", new Dictionary<string, object> {
						{ "free_count", counter.FreeUsed },
						{ "next_free_remain_time", _session.Player.NextFreeRemainSeconds(gacha, _now) },
					} },
				});
			}
			json["gachas"] = gachas;
			return json;
		}
	}
}
