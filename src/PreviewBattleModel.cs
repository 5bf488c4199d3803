/*
 * Runs a battle preview in which every targeting query resolves to one dummy enemy. The dummy has
 * high HP and defenses and is placed at x = 5, facing toward x = -5. InitTarget can be called
 * again to swap the dummy: it first tears down the current one, then builds and registers a new
 * one.
 */
using System.Collections.Generic;

using UnityEngine;

namespace Saga
{
	public class PreviewBattleModel : BattleModel
	{
		private Actor targetActor;

		public PreviewBattleModel()
		{
		}


		public Actor TargetActor
		{
			get
			{
				// The first read creates a default dummy when none has been set up, so targeting
				// queries never return null.
				if (targetActor == null)
				{
					InitTarget(103001, 1);
				}

				return targetActor;
			}
		}

		public void InitTarget(int _characterId, int _star)
		{
			CharacterBaseModel model = null;
			CharacterBaseView view = null;

			// Teardown undoes the registration steps at the end of this method: actor list, actor
			// updates and enemy party. Without it, an old dummy would stay targetable.
			if (targetActor != null)
			{
				view = targetActor.view as CharacterBaseView;

				string attackEffectPath = view.GetAttackEffectPath();
				GameObject prefab = Singleton<EffectManager>.Instance.Get(attackEffectPath);
				if (prefab != null)
				{
					Singleton<EffectManager>.Instance.Release(prefab);
				}

				view.gameObject.SetActive(true);
				Object.Destroy(view.gameObject);

				RemoveActor(targetActor);
				RemoveActorUpdate();

				partyManager.enemyParty.Remove(targetActor);

				targetActor = null;
			}

			int star = _star;
			// A star value of 2 becomes 5; every other value is used unchanged.
			if (star == 2) star = 5;

			Character character = new Character();
			character.Initialize(new Dictionary<string, object>()
			{
				{ "character_id", _characterId },
				{ "star", star },
				{ "base_parameters", new Dictionary<string, object>()
				{
					{ "hp", 100000 },
					{ "physical_attack", 1 },
					{ "physical_defense", 10000 },
					{ "magic_attack", 1 },
					{ "magic_defense", 10000 }
				} },
				{ "equipped_sequence_ids", new Dictionary<string, object>()
				{
					{"1", new List<object>() },
					{"2", new List<object>() }
				} },
				{ "init_star", 1 }
			},
			new CharacterEquipmentDisposable());

			// The dummy is created on side "2", matching its addition to the enemy party below.
			targetActor = Actor.CreateCharacterBase("2", character, false); // 2P
			model = targetActor.model as CharacterBaseModel;
			view = targetActor.view as CharacterBaseView;

			// PartyControllerではenemyにすぐ向きを変えさせてしまうため、無理矢理targetに向かせる
			view.NotifyLookAt(new Vector3(-5.0f, 0.0f, 0.0f));

			model.SetPosition(5.0f, 0.0f, 0.0f);

			// BattleSceneの再生成が出来ないので仕方なくここで処理
			AddActor(targetActor);

			partyManager.enemyParty.Add(targetActor);
		}

		public override List<Actor> GetTargets(string _actorId, CharacterConst.PartyType _type, BattleConst.TargetSort _sortType = BattleConst.TargetSort.SORT_ASC, BattleConst.TargetCount _count = BattleConst.TargetCount.MAX_1)
		{
			List<Actor> targets = new List<Actor>();

			// All arguments are ignored, so the list always holds exactly one actor.
			targets.Add(TargetActor);

			return targets;
		}
		public override Actor GetNearTarget(string _actorId, CharacterConst.PartyType _type)
		{
			return TargetActor;
		}
	}

}// namespace Saga
