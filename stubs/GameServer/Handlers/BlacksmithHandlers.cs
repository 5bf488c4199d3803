// Stands in for the game server's blacksmith packets: enhancing and evolving equipment with other
// pieces as materials, selling equipment for smith tokens, favourites and the equipment limit.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public static class BlacksmithHandlers
	{
		/// <summary>The token equipment sells for and the equipment limit is raised with (the client's Token.ID).</summary>
		public const int SMITH_TOKEN = 5002;

		private const int REFUSED = 2;

		/// <summary>Most materials in one enhancement, most pieces in one sale (the client's EquipmentConst).</summary>
		private const int MAX_ENHANCE_MATERIALS = 10;
		private const int MAX_SELL = 20;

		/// <summary>Enhancement bonuses as the reply's success_type gives them (the client's BlacksmithConst.BonusRate).</summary>
		private const int BONUS_NORMAL = 1;
		private const int BONUS_HYPER = 2;

		/// <summary>Percent of the materials' exp given with and without the same-piece bonus (the reply's success_rate).</summary>
		private const int RATE_NORMAL = 100;
		private const int RATE_HYPER = 150;

		/// <summary>Chance in percent that each material of the piece's own skill adds to a skill level-up (rolled at the enhancement).</summary>
		private const int SKILL_RATE_PER_MATERIAL = 25;

		/// <summary>
		/// 1705 {sequence_id, material_sequence_ids} -> {enhanced_equipment: JSON row of the piece as it
		/// would be, skill_level_up_rate}. 2 when a material can't be used.
		/// </summary>
		[Packet(1705)]
		private static Dictionary<string, object> EnhancementInfo(Session _session, Dictionary<string, object> _request)
		{
			Enhancement enhancement = Enhancement.Of(_session, _request);
			if (enhancement.Refusal != null) {
				return CharacterHandlers.Error(REFUSED, enhancement.Refusal);
			}
			return new Dictionary<string, object> {
				{ "enhanced_equipment", Json.Serialize(CharacterRows.EquipmentRow(_session.Player, enhancement.Result)) },
				{ "skill_level_up_rate", enhancement.SkillRate },
			};
		}

		/// <summary>
		/// 1703 {sequence_id, material_sequence_ids} -> {equipments, player, success_type, success_rate}:
		/// the materials are used up for exp (half again when they are all the same piece: success_rate is
		/// the percent given), the mana is the material count times the piece's level cost; the skill goes
		/// up on a roll of the preview's skill_level_up_rate. 203 short of mana, 2 when a material can't be used.
		/// </summary>
		[Packet(1703)]
		private static Dictionary<string, object> Enhance(Session _session, Dictionary<string, object> _request)
		{
			Player player = _session.Player;
			Enhancement enhancement = Enhancement.Of(_session, _request);
			if (enhancement.Refusal != null) {
				return CharacterHandlers.Error(REFUSED, enhancement.Refusal);
			}
			if (player.Mana < enhancement.Mana) {
				return CharacterHandlers.Error(CharacterGrowthHandlers.INSUFFICIENT_MANA, "not enough mana");
			}
			player.Mana -= enhancement.Mana;
			player.RemoveEquipments(enhancement.Materials.Select(material => material.SequenceId));
			enhancement.Target.Level = enhancement.Result.Level;
			enhancement.Target.Exp = enhancement.Result.Exp;
			enhancement.Target.SkillLevel = enhancement.Result.SkillLevel;
			if (enhancement.SkillRate < 100 && player.Catalog.Random.Next(100) < enhancement.SkillRate) {
				enhancement.Target.SkillLevel++;
			}
			Dictionary<string, object> reply = CharacterGrowthHandlers.Reply(player, null, null, new[] { enhancement.Target.SequenceId }, true);
			reply["success_type"] = enhancement.Bonus;
			reply["success_rate"] = enhancement.Rate;
			return reply;
		}

		/// <summary>1708 {sequence_id} -> {evolved_equipment: JSON row of the piece a star up, evolution_cost}. 2 at its top star.</summary>
		[Packet(1708)]
		private static Dictionary<string, object> EvolutionInfo(Session _session, Dictionary<string, object> _request)
		{
			Player player = _session.Player;
			EquipmentState target;
			if (!player.Equipments.TryGetValue(_request.GetLong("sequence_id"), out target) || target.Star >= MaxStar(player, target)) {
				return CharacterHandlers.Error(REFUSED, "the piece cannot evolve");
			}
			return new Dictionary<string, object> {
				{ "evolved_equipment", Json.Serialize(CharacterRows.EquipmentRow(player, Evolved(target))) },
				{ "evolution_cost", player.Catalog.ByStar("evolution_mana_by_star", target.Star) },
			};
		}

		/// <summary>
		/// 1704 {sequence_id, material_sequence_ids} -> {equipments, player}: with exactly its
		/// material_amount of free pieces of the same kind and star, the piece goes up a star (its
		/// level limit rises). 203 short of mana, 2 when the materials don't fit.
		/// </summary>
		[Packet(1704)]
		private static Dictionary<string, object> Evolve(Session _session, Dictionary<string, object> _request)
		{
			Player player = _session.Player;
			EquipmentState target;
			if (!player.Equipments.TryGetValue(_request.GetLong("sequence_id"), out target) || target.Star >= MaxStar(player, target)) {
				return CharacterHandlers.Error(REFUSED, "the piece cannot evolve");
			}
			List<long> materialIds = CharacterHandlers.LongList(_request, "material_sequence_ids");
			int needed = CharacterCatalog.Int(player.Catalog.Equipment(target.EquipmentId), "material_amount");
			if (materialIds.Count != needed || materialIds.Distinct().Count() != needed || materialIds.Any(id => !IsEvolutionMaterial(player, target, id))) {
				return CharacterHandlers.Error(REFUSED, "the materials do not fit");
			}
			int mana = player.Catalog.ByStar("evolution_mana_by_star", target.Star);
			if (player.Mana < mana) {
				return CharacterHandlers.Error(CharacterGrowthHandlers.INSUFFICIENT_MANA, "not enough mana");
			}
			player.Mana -= mana;
			player.RemoveEquipments(materialIds);
			target.Star++;
			return CharacterGrowthHandlers.Reply(player, null, null, new[] { target.SequenceId }, true);
		}

		/// <summary>
		/// 1706 {sequence_ids} -> {}: sells free pieces that are no favourites for their
		/// sell_token_price in smith tokens each. 2 when one can't be sold.
		/// </summary>
		[Packet(1706)]
		private static Dictionary<string, object> Sell(Session _session, Dictionary<string, object> _request)
		{
			Player player = _session.Player;
			List<long> ids = CharacterHandlers.LongList(_request, "sequence_ids");
			EquipmentState piece;
			if (ids.Count == 0 || ids.Count > MAX_SELL || ids.Distinct().Count() != ids.Count
				|| ids.Any(id => !player.Equipments.TryGetValue(id, out piece) || piece.EquippedCharacterId != 0 || piece.Favorite)) {
				return CharacterHandlers.Error(REFUSED, "a piece cannot be sold");
			}
			int tokens = ids.Sum(id => CharacterCatalog.Int(player.Catalog.Equipment(player.Equipments[id].EquipmentId), "sell_token_price"));
			player.RemoveEquipments(ids);
			player.AddToken(SMITH_TOKEN, tokens);
			return new Dictionary<string, object>();
		}

		/// <summary>1707 {sequence_id, equipment_id} -> {equipments}: turns the favourite mark over.</summary>
		[Packet(1707)]
		private static Dictionary<string, object> Favorite(Session _session, Dictionary<string, object> _request)
		{
			Player player = _session.Player;
			EquipmentState piece;
			if (!player.Equipments.TryGetValue(_request.GetLong("sequence_id"), out piece) || piece.EquipmentId != _request.GetInt("equipment_id")) {
				return CharacterHandlers.Error(REFUSED, "no such piece");
			}
			piece.Favorite = !piece.Favorite;
			return CharacterGrowthHandlers.Reply(player, null, null, new[] { piece.SequenceId }, false);
		}

		/// <summary>1709 {} -> {num, cost}: the next raise of the equipment limit and its price in smith tokens; num 0 at the top limit.</summary>
		[Packet(1709)]
		private static Dictionary<string, object> CapacityInfo(Session _session, Dictionary<string, object> _request)
		{
			Dictionary<string, object> extend = Extend(_session.Player);
			return new Dictionary<string, object> {
				{ "num", NextRaise(_session.Player) },
				{ "cost", CharacterCatalog.Int(extend, "cost") },
			};
		}

		/// <summary>1710 {} -> {player}: raises the equipment limit for smith tokens. 2 at the top limit or short of tokens.</summary>
		[Packet(1710)]
		private static Dictionary<string, object> CapacityExtend(Session _session, Dictionary<string, object> _request)
		{
			Player player = _session.Player;
			int raise = NextRaise(player);
			if (raise == 0 || !player.AddToken(SMITH_TOKEN, -CharacterCatalog.Int(Extend(player), "cost"))) {
				return CharacterHandlers.Error(REFUSED, "the limit cannot be raised");
			}
			player.EquipmentMax += raise;
			return new Dictionary<string, object> { { "player", PlayerHandlers.PlayerJson(player) } };
		}

		private static Dictionary<string, object> Extend(Player _player)
		{
			return (Dictionary<string, object>)_player.Catalog.EquipmentData["capacity_extend"];
		}

		private static int NextRaise(Player _player)
		{
			Dictionary<string, object> extend = Extend(_player);
			return Math.Max(0, Math.Min(CharacterCatalog.Int(extend, "num"), CharacterCatalog.Int(extend, "limit") - _player.EquipmentMax));
		}

		private static int MaxStar(Player _player, EquipmentState _piece)
		{
			return CharacterCatalog.Int(_player.Catalog.Equipment(_piece.EquipmentId), "max_star");
		}

		private static EquipmentState Evolved(EquipmentState _piece)
		{
			return new EquipmentState {
				SequenceId = _piece.SequenceId,
				EquipmentId = _piece.EquipmentId,
				Level = _piece.Level,
				Exp = _piece.Exp,
				Star = _piece.Star + 1,
				SkillLevel = _piece.SkillLevel,
				Favorite = _piece.Favorite,
				EquippedCharacterId = _piece.EquippedCharacterId,
			};
		}

		/// <summary>A free piece, no favourite, of the target's kind and star (as the client picks evolution materials).</summary>
		private static bool IsEvolutionMaterial(Player _player, EquipmentState _target, long _id)
		{
			EquipmentState piece;
			return _id != _target.SequenceId && _player.Equipments.TryGetValue(_id, out piece) && !piece.Favorite && piece.EquippedCharacterId == 0
				&& piece.Star == _target.Star && piece.EquipmentId == _target.EquipmentId;
		}

		/// <summary>An enhancement worked out from a request, not yet done.</summary>
		private sealed class Enhancement
		{
			public string Refusal;
			public EquipmentState Target;
			public List<EquipmentState> Materials = new List<EquipmentState>();
			public EquipmentState Result;
			public int Mana;
			public int Bonus = BONUS_NORMAL;
			/// <summary>Percent of the materials' exp that the piece gets.</summary>
			public int Rate = RATE_NORMAL;
			public int SkillRate;

			public static Enhancement Of(Session _session, Dictionary<string, object> _request)
			{
				Player player = _session.Player;
				Enhancement enhancement = new Enhancement();
				if (!player.Equipments.TryGetValue(_request.GetLong("sequence_id"), out enhancement.Target)) {
					enhancement.Refusal = "no such piece";
					return enhancement;
				}
				List<long> ids = CharacterHandlers.LongList(_request, "material_sequence_ids");
				foreach (long id in ids.Distinct()) {
					EquipmentState material;
					if (id == enhancement.Target.SequenceId || !player.Equipments.TryGetValue(id, out material) || material.EquippedCharacterId != 0 || material.Favorite) {
						enhancement.Refusal = "a material cannot be used";
						return enhancement;
					}
					enhancement.Materials.Add(material);
				}
				if (enhancement.Materials.Count == 0 || enhancement.Materials.Count > MAX_ENHANCE_MATERIALS || ids.Count != enhancement.Materials.Count) {
					enhancement.Refusal = "wrong number of materials";
					return enhancement;
				}

				EquipmentState target = enhancement.Target;
				GrowthMasters masters = GrowthMasters.Of(_session);
				List<int> levels = masters.EquipmentLevelExp();
				int maxLevel = Math.Min(player.Catalog.ByStar("max_level_by_star", target.Star), levels.Count - 1);
				enhancement.Mana = enhancement.Materials.Count * CharacterCatalog.Int(masters.EquipmentLevels[target.Level - 1], "mana");

				int exp = enhancement.Materials.Sum(material => player.Catalog.ByStar("enhance_exp_by_star", material.Star) + material.Exp / 2);
				if (enhancement.Materials.All(material => material.EquipmentId == target.EquipmentId)) {
					enhancement.Bonus = BONUS_HYPER;
					enhancement.Rate = RATE_HYPER;
				}
				exp = exp * enhancement.Rate / 100;

				Dictionary<string, object> master = player.Catalog.Equipment(target.EquipmentId);
				int skill = CharacterCatalog.Int(master, "auto_skill_id");
				int sameSkill = enhancement.Materials.Count(material => CharacterCatalog.Int(player.Catalog.Equipment(material.EquipmentId), "auto_skill_id") == skill);
				int maxSkillLevel = CharacterCatalog.Int(master, "max_skill_level", 1);
				enhancement.SkillRate = target.SkillLevel >= maxSkillLevel ? 0 : Math.Min(100, sameSkill * SKILL_RATE_PER_MATERIAL);

				enhancement.Result = Evolved(target);
				enhancement.Result.Star = target.Star;
				enhancement.Result.Exp = Math.Min(target.Exp + exp, levels[maxLevel]);
				enhancement.Result.Level = GrowthMasters.LevelOf(levels, enhancement.Result.Exp, maxLevel);
				// A sure skill-up shows in the preview; a lesser chance is rolled at the enhancement.
				if (enhancement.SkillRate >= 100) {
					enhancement.Result.SkillLevel++;
				}
				return enhancement;
			}
		}
	}
}
