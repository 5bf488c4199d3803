/*
 * Tracks the state of a networked co-op battle against a boss and its guardians. It keeps a
 * dictionary of players keyed by player id, and snapshot arrays of all players and of remote
 * players that are rebuilt when players join or leave. Leaving players are queued under a lock and
 * removed later by DestroyLeavePlayer. Enemy targeting goes through GetTargets, which sends boss
 * and guardian attacks to the player their AI is tracking; skill use and LotteryTargetPlayer
 * decide which player that is. UI changes go out to IChangeParamListener listeners through the
 * inherited notify handler.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Saga
{
	/**
	 *  @class	ConnectBattleModel
	 *  @brief	通信対戦用データモデルクラス
	 */
	public class ConnectBattleModel : BattleModel
	{
		/**
		 *  @class	IChangeParamListener
		 *  @brief	Notify:キャラクターパラメータ変更用インタフェース
		 */
		public interface IChangeParamListener : NotifyHandler.INotifyListener
		{
			/// <summary>
			/// Each method is called by the matching wrapper at the end of this class, e.g.
			/// CreateLocalCharacterIcon calls NotifyAddCharacterIcon.
			/// </summary>
			void NotifyAddCharacterIcon( CharacterBaseModel _model, int _combo );
			void NotifyAddBossIcon( CharacterBaseModel _model, int _max, int _first, int _second );
			void NotifyAddPlayerInfo( int _playerId, string _name, int _level, int _iconId, int _frameId, bool _isLocal, int _placement );
			void NotifyRemovePlayerInfo( int _playerId );
			void NotifyChangeBattleStartButton( int _playerId, string _key );
			void NotifyChangeBattleReadyIcon( int _playerId, bool _isReady );
			void NotifyShowEmoticon( int _playerId, string _symbol );
			void NotifyUpdateLife( int _playerId, int _max, int _current, bool _isAnimation );
			void NotifyUpdateBreakGuage( int _max, int _current, bool _isAnimation );
			void NotifyShowLogMessage( string _name, string _message, StyledText.COLORS _color );
			void NotifyBossRoarEffect();
		}


		/// <summary>
		/// Authoritative player registry; index-based loops in this class read the
		/// Players/OtherPlayers snapshot arrays instead of this dictionary.
		/// </summary>
		protected Dictionary<int, ConnectBattlePlayer> players = new Dictionary<int, ConnectBattlePlayer>();
		/// <summary>
		/// Same players as playerListCopy minus the local one; both start as empty arrays so the
		/// properties are never null before the first join.
		/// </summary>
		protected ConnectBattlePlayer[] otherPlayerListCopy = new ConnectBattlePlayer[0];
		protected ConnectBattlePlayer[] playerListCopy = new ConnectBattlePlayer[0];

		protected ConnectBattlePlayer masterClientPlayer;

		/// <summary>
		/// Ids queued by AddLeavePlayer and drained by DestroyLeavePlayer; every access that
		/// changes it is done under a lock on the list itself.
		/// </summary>
		List<int> leavePlayerList = new List<int>();

		int intervalTime = 0;
		int battleTime = 0;

		public Transform fieldTransfrom;

		/// <summary>
		/// Base angle in degrees for CreatePlayerCharacter; position 0 is placed at 180° and each
		/// further position adds 90°.
		/// </summary>
		float direction = 180;

		/// <summary>
		/// Filled by GetSkillPoints; entries for actors that are gone are not removed.
		/// </summary>
		Dictionary<string, int> skillPoints = new Dictionary<string, int>();

		int maxBreakPoint = 0;


		/// <summary>
		/// Guardians by formation type; only their combined count matters for placement in
		/// SettingEnemyCharacter.
		/// </summary>
		List<Actor> frontGuardians = new List<Actor>();
		List<Actor> magicGuardians = new List<Actor>();
		List<Actor> rearGuardians = new List<Actor>();


		/**
		 *  @brief	コンストラクタ
		 */
		public ConnectBattleModel() {}


		public ConnectBattlePlayer localPlayer { get; internal set; }

		public bool IsBreaked { get; set; }

		public bool IsOffline { get; set; }

		public bool Paused { get; set; }

		public int PlayerCount
		{
			get
			{
				return (Players != null) ? Players.Length : 0;
			}
		}

		public ConnectBattlePlayer Player { get { return localPlayer; } }

		public ConnectBattlePlayer MasterClient { get { return masterClientPlayer; } }

		public ConnectBattlePlayer[] Players { get { return playerListCopy; } }

		public ConnectBattlePlayer[] OtherPlayers { get { return otherPlayerListCopy; } }


		/// <summary>
		/// Duplicate ids are ignored, so the first player registered under an id is kept and the
		/// snapshots are not rebuilt.
		/// </summary>
		public void AddNewPlayer( int _playerId, ConnectBattlePlayer _player )
		{
			if (!players.ContainsKey(_playerId))
			{
				players[_playerId] = _player;

				RebuildPlayerListCopies();
			}
		}

		/// <summary>
		/// Ids that are not registered, or are already queued, are ignored; the player stays in
		/// place until DestroyLeavePlayer runs.
		/// </summary>
		public void AddLeavePlayer( int _playerId )
		{
			if (players.ContainsKey(_playerId))
			{
				lock (leavePlayerList)
				{
					if (!leavePlayerList.Contains(_playerId))
					{
						leavePlayerList.Add(_playerId);
					}
				}
			}
		}

		/// <summary>
		/// When the removed player is local the snapshots are not rebuilt, so Players still holds
		/// it while GetPlayerWithID no longer finds it.
		/// </summary>
		public void RemovePlayer( int _playerId, ConnectBattlePlayer _player )
		{
			players.Remove(_playerId);
			if (! _player.IsLocal)
			{
				RebuildPlayerListCopies();
			}
		}

		/// <summary>
		/// Array order follows the dictionary's enumeration order, and that order is the one every
		/// Players loop uses.
		/// </summary>
		void RebuildPlayerListCopies()
		{
			playerListCopy = new ConnectBattlePlayer[players.Count];
			players.Values.CopyTo(playerListCopy, 0);

			List<ConnectBattlePlayer> list = new List<ConnectBattlePlayer>();
			foreach (ConnectBattlePlayer player in playerListCopy)
			{
				if (! player.IsLocal)
				{
					list.Add(player);
				}
			}
			otherPlayerListCopy = list.ToArray();
		}

		public ConnectBattlePlayer GetPlayerWithID( int _playerId )
		{
			return ((players != null) && (players.ContainsKey(_playerId))) ? players[_playerId] : null;
		}

		/// <summary>
		/// Ready state changes only while the player is not in battle. The icon notification is
		/// sent for any known id, and the master client's icon is always sent as not ready.
		/// MasterClient must already be set here.
		/// </summary>
		public void SetBattleReady( int _playerId, bool _isReady )
		{
			if ((players != null) && (players.ContainsKey(_playerId)))
			{
				if (!players[_playerId].OnBattle)
				{
					if (_isReady)
					{
						players[_playerId].ChangeState(BattleConst.ConnectBattlePlayerState.READY);
					}
					else
					{
						players[_playerId].ChangeState(BattleConst.ConnectBattlePlayerState.STANDBY);
					}
				}

				if (_playerId == MasterClient.PlayerId)
				{
					_isReady = false;
				}
				ChangeBattleReadyIcon(_playerId, _isReady);
			}
		}

		/// <summary>
		/// Returns true only when the master actually changes to a registered player. Example:
		/// master null, id 3 registered → true; master already 3, id 3 → false; unregistered id →
		/// false.
		/// </summary>
		public bool SetMasterClient( int _playerId )
		{
			bool flag = (masterClientPlayer != null) && (masterClientPlayer.PlayerId != _playerId);
			if (masterClientPlayer == null) flag = true;

			if (!flag || !players.ContainsKey(_playerId)) return false;

			masterClientPlayer = players[_playerId];
			return true;
		}

		/// <summary>
		/// A positive id that is not the current master is ignored; an id of zero or less, or the
		/// current master's id, triggers a re-election. Example: keys {5, 8, 12}, master 5 leaves →
		/// the smallest other key, 8, becomes master. With one player or none left, the local
		/// player becomes master.
		/// </summary>
		public void ReplacementMasterClient( int _playerId )
		{
			bool flagMaster = (masterClientPlayer != null) && (masterClientPlayer.PlayerId == _playerId);
			bool flag = _playerId > 0;

			if (flag && !flagMaster) return;


			// The count includes the departing player if it is still registered.
			if (players.Count <= 1)
			{
				masterClientPlayer = localPlayer;
				return;
			}


			int id = int.MaxValue;
			foreach (int key in players.Keys)
			{
				if (key < id && key != _playerId)
				{
					id = key;
				}
			}
			masterClientPlayer = players[id];
		}

		/// <summary>
		/// Only remote players' actors are removed; the local player's actors are kept.
		/// </summary>
		public void DestroyPlayerObjects( int _playerId, ConnectBattlePlayer _player )
		{
			if (! _player.IsLocal)
			{
				_player.RemoveAllActor();
			}
		}

		/// <summary>
		/// The count check before the lock is only a shortcut. Copying and clearing under the lock
		/// means ids queued while this loop runs are kept for the next call.
		/// </summary>
		public void DestroyLeavePlayer()
		{
			if (leavePlayerList.Count <= 0) return;

			List<int> list = null;
			lock (leavePlayerList)
			{
				list = new List<int>(leavePlayerList);
				leavePlayerList.Clear();
			}

			for (int i = 0; i < list.Count; i++)
			{
				int id = list[i];
				ConnectBattlePlayer player = GetPlayerWithID(id);
				// Ids already removed since they were queued are skipped.
				if (player != null)
				{
					DestroyPlayerObjects(id, player);
					RemovePlayer(id, player);
				}
			}
		}

		/// <summary>
		/// Linear search over every player's actors; returns the first match in Players order, or
		/// null.
		/// </summary>
		public Actor FindPlayerActor( string _actorId )
		{
			for (int i = 0; i < PlayerCount; i++)
			{
				ConnectBattlePlayer player = Players[i];
				for (int j = 0; j < player.ActorCount; j++)
				{
					Actor actor = player.Actors[j];
					if (actor.ActorId.Equals(_actorId))
					{
						return actor;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Same search as FindPlayerActor, but returns the owning player.
		/// </summary>
		public ConnectBattlePlayer FindPlayerForActorId( string _actorId )
		{
			for (int i = 0; i < PlayerCount; i++)
			{
				ConnectBattlePlayer player = Players[i];
				for (int j = 0; j < player.ActorCount; j++)
				{
					Actor actor = player.Actors[j];
					if (actor.ActorId.Equals(_actorId))
					{
						return player;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Only remote players are recalculated. A life update with animation is sent only when
		/// CalcPlayerLife returns true.
		/// </summary>
		public void CalculatePlayerLife()
		{
			for (int i = 0; i < PlayerCount; i++)
			{
				if (Players[i].IsLocal) continue;

				if (Players[i].CalcPlayerLife())
				{
					UpdatePlayerLife(Players[i].PlayerId, Players[i].MaxHP, Players[i].CurrentHP, true);
				}
			}
		}

		/// <summary>
		/// Integer mean over every player, whether in battle or not. Example: powers 100, 150 and
		/// 201 give 451 / 3 = 150. With no players the division by zero throws.
		/// </summary>
		public int CalculatePlayerPowerAverage()
		{
			int value = 0;
			for (int i = 0; i < PlayerCount; i++)
			{
				value += Players[i].TotalPower;
			}
			return (value / PlayerCount);
		}

		/// <summary>
		/// True when every player is ready, except that the master client may be unready. An empty
		/// player list also gives true.
		/// </summary>
		public bool IsReadyAllJoinedPlayer()
		{
			for (int i = 0; i < PlayerCount; i++)
			{
				if (!Players[i].IsReady)
				{
					if (MasterClient == null) return false;
					if (Players[i].PlayerId != MasterClient.PlayerId) return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Every player's actors are assumed to have CharacterBaseController controllers; disabled
		/// ones are skipped.
		/// </summary>
		public void CancelAllPlayerCharactersAction()
		{
			for (int i = 0; i < PlayerCount; i++)
			{
				for (int j = 0; j < Players[i].ActorCount; j++)
				{
					CharacterBaseController controller = Players[i].Actors[j].controller as CharacterBaseController;
					if (!controller.IsEnable()) continue;
					controller.model.SetAnimationIdle();
				}
			}
		}

		/// <summary>
		/// Counts actors whose model is not defeated; an unknown player gives 0.
		/// </summary>
		public int GetPlayerActiveCharacterCount( int _playerId )
		{
			ConnectBattlePlayer player = GetPlayerWithID(_playerId);
			if (player == null) return 0;
			
			int value = 0;
			for (int i = 0; i < player.ActorCount; i++)
			{
				Actor actor = player.Actors[i];
				CharacterBaseModel model = actor.model as CharacterBaseModel;
				if (!model.IsDefeat())
				{
					value++;
				}
			}
			return value;
		}

		/// <summary>
		/// Only one player holds the skill flag at a time; while any player holds it, this returns
		/// without changes. Otherwise the owner of the actor is marked and the boss AI is pointed
		/// at that player. ClearUsingSkillTarget releases the flag.
		/// </summary>
		public void TargetingSkillUsingPlayer( string _actorId )
		{
			for (int i = 0; i < PlayerCount; i++)
			{
				ConnectBattlePlayer player = Players[i];
				if (player.IsUsingSkill)
				{
					return;
				}
			}

			ConnectBattlePlayer targetingPlayer = FindPlayerForActorId(_actorId);
			if (targetingPlayer == null) return;
			
			targetingPlayer.IsUsingSkill = true;

			Actor bossActor = GetBossActor();
			if (bossActor != null)
			{
				BossAI bossAi = bossActor.logic as BossAI;
				if (bossAi != null)
				{
					bossAi.SetCurrentTargetPlayerId(targetingPlayer.PlayerId);
				}
			}
		}

		/// <summary>
		/// 0 means no player; LotteryTargetPlayer relies on that to skip its skill-holder shortcut.
		/// </summary>
		public int GetUsingSkillPlayerId()
		{
			for (int i = 0; i < PlayerCount; i++)
			{
				ConnectBattlePlayer player = Players[i];
				if (player.IsUsingSkill)
				{
					return player.PlayerId;
				}
			}
			return 0;
		}

		public void ClearUsingSkillTarget()
		{
			for (int i = 0; i < PlayerCount; i++)
			{
				Players[i].IsUsingSkill = false;
			}
		}

		/// <summary>
		/// Picks the in-battle player with the highest TotalPower; on a tie the earlier player in
		/// Players wins. If no player has positive power, it falls back to the local GameManager
		/// player's id.
		/// </summary>
		public int GetStrongFirstPlayerId()
		{
			int power = 0;
			int targetId = 0;

			for (int i = 0; i < PlayerCount; i++)
			{
				ConnectBattlePlayer player = Players[i];
				if (!player.OnBattle) continue;

				if (power < player.TotalPower)
				{
					targetId = player.PlayerId;
					power = player.TotalPower;
				}
			}

			if (targetId == 0)
			{
				targetId = GameManager.GetPlayer().playerId;
			}
			return targetId;
		}

		/// <summary>
		/// Returns the same dictionary instance each time, refilled with the local player's actors'
		/// skill points truncated to int. Without a local player the previous contents are returned
		/// unchanged.
		/// </summary>
		public Dictionary<string, int> GetSkillPoints()
		{
			if (this.Player == null) return skillPoints;

			for (int i = 0; i < this.Player.ActorCount; i++)
			{
				string actorId = this.Player.Actors[i].ActorId;
				CharacterBaseModel model = this.Player.Actors[i].model as CharacterBaseModel;

				skillPoints[actorId] = (int)model.skillPoint;
			}
			return skillPoints;
		}

		/// <summary>
		/// Collects the enabled enemy-party actors and lets partyManager sort and limit them.
		/// </summary>
		private List<Actor> GetTargetInEnemies( Actor _actor, BattleConst.TargetSort _sortType = BattleConst.TargetSort.RANGE_NEAR, BattleConst.TargetCount _count = BattleConst.TargetCount.MAX_1 )
		{
			List<Actor> enemies = new List<Actor>();
			for (int i = 0; i < partyManager.enemyParty.Count; i++)
			{
				Actor enemy = partyManager.enemyParty[i];
				if ((enemy == null) || !enemy.controller.IsEnable()) continue;

				enemies.Add(enemy);
			}
			return partyManager.GetTargets( enemies.ToArray(), _sortType, _count );
		}

		/// <summary>
		/// Collects the enabled actors of every in-battle player as candidates, then lets
		/// partyManager sort and limit them.
		/// </summary>
		private List<Actor> GetTargetInPlayers( Actor _actor, BattleConst.TargetSort _sortType = BattleConst.TargetSort.SORT_ASC, BattleConst.TargetCount _count = BattleConst.TargetCount.MAX_1 )
		{
			List<Actor> enemies = new List<Actor>();
			for (int i = 0; i < PlayerCount; i++)
			{
				ConnectBattlePlayer player = Players[i];
				if (player == null) continue;
				if (!player.OnBattle) continue;

				for (int j = 0; j < player.ActorCount; j++)
				{
					Actor actor = player.Actors[j];
					if ((actor == null) || !actor.controller.IsEnable()) continue;

					enemies.Add(actor);
				}
			}
			return partyManager.GetTargets(enemies.ToArray(), _sortType, _count);
		}

		/// <summary>
		/// Checks run in order. A player holding the skill flag always wins; a single player gives
		/// the local id; an unknown target gives the strongest player. Otherwise each other
		/// in-battle player in turn gets a rate% roll to take the attack, and the first success
		/// wins.
		/// </summary>
		public int LotteryTargetPlayer( int _targetPlayerId, string _name = null )
		{
			int rate = 40;
			int targetId = GetUsingSkillPlayerId();
			if (targetId != 0)
			{
				return targetId;
			}
			
			if (PlayerCount == 1)
			{
				return GameManager.GetPlayer().playerId;
			}

			targetId = _targetPlayerId;

			ConnectBattlePlayer targetPlayer = GetPlayerWithID(_targetPlayerId);
			if (targetPlayer == null)
			{
				return GetStrongFirstPlayerId();
			}

			int targetPower = targetPlayer.TotalPower;
			int averagePower = CalculatePlayerPowerAverage();

			// Example: target power 300, average 250 → rate 25. With two other players, the target
			// is kept with 0.75 × 0.75 ≈ 56% chance.
			if (targetPower >= averagePower)
			{
				rate = 25;
			}

			for (int i = 0; i < PlayerCount; i++)
			{
				if (!Players[i].OnBattle) continue;
				if (_targetPlayerId == Players[i].PlayerId)
				{
					continue;
				}

				if (UnityEngine.Random.value * 100 < rate)
				{
					targetId = Players[i].PlayerId;
					break;
				}
			}

			if (targetId == 0)
			{
				targetId = GameManager.GetPlayer().playerId;
			}
			return targetId;
		}

		/// <summary>
		/// The acting actor must be found among this model's own actors; otherwise, or when the
		/// player is unknown or not in battle, an empty list is returned.
		/// </summary>
		public List<Actor> GetTargetsInPlayer( int _playerId, string _actorId, BattleConst.TargetSort _sortType = BattleConst.TargetSort.SORT_ASC, BattleConst.TargetCount _count = BattleConst.TargetCount.MAX_1 )
		{
			List<Actor> list = new List<Actor>();
			Actor actor = FindActor(_actorId);
			if (actor == null) return list;

			ConnectBattlePlayer player = GetPlayerWithID(_playerId);
			if (player == null) return list;
			if (!player.OnBattle) return list;

			List<Actor> targets = new List<Actor>();
			for (int j = 0; j < player.ActorCount; j++)
			{
				Actor target = player.Actors[j];
				if ((target == null) || !target.controller.IsEnable()) continue;

				targets.Add(target);
			}
			return partyManager.GetTargets(targets.ToArray(), _sortType, _count);
		}

		/// <summary>
		/// Local characters join this model's actors and the player party, get an AI and a local
		/// icon, and have their fog turned off. Remote NPCs get an AI and join the actors, but not
		/// the player party. Other remote characters only get a view, marked as player party.
		/// </summary>
		public Actor CreatePlayerCharacter( int _position, int _index, Character _character, bool _isLocal, bool _isNpc = false, int _combo = 1 )
		{
			if (_character == null) return null;

			string actorId = _character.connectParameters.actorId;

			CharacterBaseController controller = new CharacterBaseController();
			CharacterBaseModel model = new CharacterBaseModel(actorId, _character);
			CharacterBaseView view = CharacterBaseView.CreateCharacter(_character, true);

			Actor actor = new Actor(model, view, controller);

			view.EnableFog(true, 0.5f);

			if (_isLocal)
			{
				controller.model.SetPartyType(CharacterConst.PartyType.PLAYER);

				AddActor(actor);
				actor.logic = new ConnectCharacterAI(this, model);

				partyManager.playerParty.Add(actor);

				view.EnableFog(false, 0f);

				CreateLocalCharacterIcon(model, _combo);
			}
			else
			{
				if (_isNpc)
				{
					controller.model.SetPartyType(CharacterConst.PartyType.PLAYER);
					view.LifeCanvas.UpdateSerifPosition(new Vector3(0.1f, 1.7f, 0.1f));

					AddActor(actor);
					actor.logic = new ConnectCharacterAI(this, model);
				}
				else
				{
					view.NotifyPartyType(CharacterConst.PartyType.PLAYER);
					view.LifeCanvas.UpdateSerifPosition(new Vector3(0.1f, 1.7f, 0.1f));
				}
			}


			float baseX = 0;
			float baseZ = 0;
			Vector3 pos = new Vector3( baseX, 0, baseZ );

			// Positions 0–3 give 180°, 270°, 360° and 450°; a single wrap is enough before the
			// ±30° tilt toward the boss side for positions 1 and 3.
			float deg = direction + (90 * _position);
			if (deg >= 360) deg -= 360;
			if (_position == 1)
			{
				deg -= 30;
			}
			else if (_position == 3)
			{
				deg += 30;
			}

			float length = 9f;
			// Index 0 stands at radius 9 on the base angle; indices 1–4 fan out to either side at
			// larger radii.
			switch (_index)
			{
				case 1:
					deg += 7; length = 10.5f;
					break;
				case 2:
					deg -= 7; length = 10.5f;
					break;
				case 3:
					deg += 15; length = 11.5f;
					break;
				case 4:
					deg -= 15; length = 11.5f;
					break;
			}


			// The sine goes to x and the cosine to z. Example: position 1, index 0: deg = 240, so
			// x = 9·sin240° ≈ −7.79 and z = 9·cos240° = −4.5.
			float cz = (length * Mathf.Sin(deg * Mathf.Deg2Rad));
			float cx = (length * Mathf.Cos(deg * Mathf.Deg2Rad));

			pos.x += cz;
			pos.z += cx;

			controller.model.SetPosition(pos.x, pos.y, pos.z);
			controller.view.transform.LookAt(Vector3.forward);
			controller.view.SetParent(fieldTransfrom);
			model.SetAttackDeltaMax();
			// Scales the timer by −0.1 × index, so index 0 sets it to 0 and index 2 multiplies it
			// by −0.2.
			model.actionDeltaTime *= _index * -0.1f;

			return actor;
		}

		/// <summary>
		/// Boss gets the boss AI and joins the enemy party. It is placed on the z axis at its scale
		/// minus 2, scaled to its info scale, and turned toward Vector3.back.
		/// </summary>
		private void SettingBossCharacter( Actor _actor )
		{
			CharacterBaseController controller = _actor.controller as CharacterBaseController;
			_actor.logic = new BossAI(this, controller.model);

			partyManager.enemyParty.Add(_actor);

			controller.model.SetPosition(0, 0, controller.model.info.scale - 2f);
			controller.model.SetScale(controller.model.info.scale);
			controller.view.SetParent(fieldTransfrom);
			controller.view.EnableFog(true, 0.5f);
			controller.view.transform.LookAt(Vector3.back);
		}

		/// <summary>
		/// Guardians get their AI, join the enemy party and are filed by formation type. The slot
		/// is the combined guardian count minus one after filing. A fifth guardian added without
		/// clearing or removal goes past the four slots and throws.
		/// </summary>
		private void SettingEnemyCharacter( Actor _actor )
		{
			CharacterBaseController controller = _actor.controller as CharacterBaseController;
			CharacterBaseModel model = _actor.model as CharacterBaseModel;

			_actor.logic = new GuardianAI(this, controller.model);

			partyManager.enemyParty.Add(_actor);

			Vector2[] frontGuardianPos = new Vector2[4];

			switch (model.info.type)
			{
				case CharacterConst.FormationType.FRONT:
					frontGuardians.Add(_actor);
					break;
				case CharacterConst.FormationType.MAGIC:
					magicGuardians.Add(_actor);
					break;
				case CharacterConst.FormationType.REAR:
					rearGuardians.Add(_actor);
					break;
			}

			int index = frontGuardians.Count;
			index += magicGuardians.Count;
			index += rearGuardians.Count;
			index--;

			// Example: the first guardian takes slot 0 at (4, 0, −6.5) and looks toward (4, 0,
			// −15); slots 2 and 3 sit on the x axis.
			frontGuardianPos[0] = new Vector3(4f, -6.5f);
			frontGuardianPos[1] = new Vector3(-4f, -6.5f);
			frontGuardianPos[2] = new Vector3( 7.5f, 0);
			frontGuardianPos[3] = new Vector3(-7.5f, 0);

			controller.view.EnableFog(true, 0.5f);

			controller.model.SetPosition(frontGuardianPos[index].x, 0, frontGuardianPos[index].y);
			controller.view.transform.LookAt(new Vector3(frontGuardianPos[index].x, 0, -15));
			controller.view.SetParent(fieldTransfrom);
			model.SetAttackDeltaMax();
			model.actionDeltaTime *= index * -0.1f;
		}

		/// <summary>
		/// Enemies are registered with this model before setup, and the boss flag chooses between
		/// boss and guardian setup.
		/// </summary>
		public Actor CreateEnemyCharacter( Character _character )
		{
			string actorId = _character.connectParameters.actorId;
			Actor actor = Actor.CreateCharacterBase(actorId, _character, false);

			CharacterBaseController controller = actor.controller as CharacterBaseController;
			controller.model.SetPartyType(CharacterConst.PartyType.ENEMY);
			AddActor(actor);

			if (_character.IsBoss)
			{
				SettingBossCharacter(actor);
			}
			else
			{
				SettingEnemyCharacter(actor);
			}
			return actor;
		}

		public void ClearEnemyFormations()
		{
			if (frontGuardians != null) frontGuardians.Clear();
			if (magicGuardians != null) magicGuardians.Clear();
			if (rearGuardians != null) rearGuardians.Clear();
		}

		public void RemoveEnemyFormations( Actor _enemy )
		{
			// Matching is by ActorId, so any list entry with that id is dropped.
			if (frontGuardians != null) frontGuardians.RemoveAll(x => x.ActorId == _enemy.ActorId);
			if (magicGuardians != null) magicGuardians.RemoveAll(x => x.ActorId == _enemy.ActorId);
			if (rearGuardians != null) rearGuardians.RemoveAll(x => x.ActorId == _enemy.ActorId);
		}

		public int IntervalTime
		{
			get { return intervalTime; }
			set { intervalTime = value; }
		}

		public int BattleTime
		{
			get { return battleTime; }
			set { battleTime = value; }
		}

		public int MaxBreakPoint
		{
			get { return maxBreakPoint; }
			set { maxBreakPoint = value; }
		}


		/**
		 *  @fn		BattleId
		 *  @brief	バトルリスト識別用IDを取得
		 *  @return	識別用ID
		 */
		public override int BattleId
		{
			get { return BattleConst.BATTLE_ID_CONNECT; }
		}


		/**
		 *  @fn		Dispose
		 *  @brief	破棄処理
		 */
		public override void Dispose()
		{
			// Base disposal runs first. Then every player's actors are disposed, including remote
			// actors that were never added to this model.
			base.Dispose();

			for (int i = 0; i < PlayerCount; i++)
			{
				ConnectBattlePlayer player = Players[i];
				if (player == null) continue;

				for (int j = 0; j < Players[i].ActorCount; j++)
				{
					Actor actor = Players[i].Actors[j];
					if (actor == null) continue;

					actor.Dispose(true);
				}
			}
		}

		/**
		 *  @fn		CreateSkillWithId
		 *  @brief	スキル生成
		 *  @param	_ownerActorId	スキル所有側客観キャラクターID
		 *  @param	_skillId		発動スキルID
		 */
		public override void CreateSkillWithId(string _ownerActorId, int _skillId = 0)
		{
			// status becomes false when the owner is found only among player actors, or when an
			// enemy skill runs on a client that is not the master. sound is cleared for enemy
			// skills, so only player-party action skills mark a player through
			// TargetingSkillUsingPlayer.
			bool status = true;
			bool sound = true;

			Actor actor = FindActor(_ownerActorId);
			if (actor == null)
			{
				actor = FindPlayerActor(_ownerActorId);
				if (actor == null) return;

				status = false;
			}

			CharacterBaseController controller = actor.controller as CharacterBaseController;

			if (!CharacterConst.IsPartyTypePlayer(controller.model.partyType))
			{
				// Requires MasterClient to be set.
				if (MasterClient.PlayerId != GameManager.GetPlayer().playerId)
				{
					status = false;
				}
				sound = false;
			}

			Skill skill = controller.model.info.GetSkill(_skillId);
			if (skill == null) return;

			// The skill name is shown as a speech line for every owner except the boss.
			if (!controller.model.IsBoss())
			{
				controller.view.ShowSerifText(1, skill.skillName);
			}

			BattleSkillAI ai = new BattleSkillAI(this, actor, skill, status);

			if (sound && (ai != null) && skill.skillType == SkillConst.Type.TYPE_ACTION)
			{
				TargetingSkillUsingPlayer(_ownerActorId);
			}
		}

		/// <summary>
		/// Same status and targeting rules as CreateSkillWithId, for an owner and skill already in
		/// hand.
		/// </summary>
		public override void CreateSkill( Actor _ownerActor, Skill _skill )
		{
			bool status = true;
			bool sound = true;

			CharacterBaseController controller = _ownerActor.controller as CharacterBaseController;
			if (!CharacterConst.IsPartyTypePlayer(controller.model.partyType))
			{
				if (MasterClient.PlayerId != GameManager.GetPlayer().playerId)
				{
					status = false;
				}
				sound = false;
			}

			BattleSkillAI ai = new BattleSkillAI(this, _ownerActor, _skill, status);

			if (sound && (ai != null) && _skill.skillType == SkillConst.Type.TYPE_ACTION)
			{
				TargetingSkillUsingPlayer(_ownerActor.ActorId);
			}
		}

		public override void NotifyExecuteUltimateburst( string _path, Vector3 _position, Quaternion _rotation )
		{
			// Forwards the effect path and placement as a global notification for other handlers
			// to spawn.
			Singleton<NotificationCenter>.Instance.PostNotification( "GlobalNotifyUltimateburstExecute",
																	new object[] { _path, _position, _rotation } );
		}

		public override List<BattleCommand> UltimateburstCureAll( float _value )
		{
			return null;
		}

		/**
		 *  @fn		GetTargets
		 *  @brief	客観キャラクター取得
		 *  @param	_actorId	取得条件客観キャラクターID
		 *  @param	_type		取得対象タイプ
		 *  @param	_sortType	取得ソートタイプ
		 *  @param	_count		取得数
		 *  @return	取得した客観キャラクターリスト
		 */
		public override List<Actor> GetTargets( string _actorId, CharacterConst.PartyType _type, BattleConst.TargetSort _sortType = BattleConst.TargetSort.SORT_ASC, BattleConst.TargetCount _count = BattleConst.TargetCount.MAX_1 )
		{
			// ENEMY targets come from the enemy party. Otherwise, unless CONNECT_ALL is asked for,
			// a single player is chosen: the owning player for player-owned actors (ownerPlayerId
			// not 0), or the player the boss or guardian AI is tracking. CONNECT_ALL draws from
			// every in-battle player's actors.
			Actor actor = FindActor(_actorId);
			if (actor == null)
			{
				actor = FindPlayerActor(_actorId);
				if (actor == null) return new List<Actor>();
			}

			if (_type == CharacterConst.PartyType.ENEMY)
			{
				return GetTargetInEnemies(actor, _sortType, _count);
			}

			if (_count != BattleConst.TargetCount.CONNECT_ALL)
			{
				CharacterBaseModel model = actor.model as CharacterBaseModel;
				if (model == null) return new List<Actor>();

				if (model.info.ownerPlayerId == 0)
				{
					if (model.IsBoss())
					{
						BossAI bossAi = actor.logic as BossAI;
						if (bossAi == null) return new List<Actor>();

						int playerId = bossAi.GetCurrentTargetPlayerId();
						return GetTargetsInPlayer(playerId, _actorId, _sortType, _count);
					}
					else
					{
						GuardianAI guardianAi = actor.logic as GuardianAI;
						if (guardianAi == null) return new List<Actor>();

						int playerId = guardianAi.GetCurrentTargetPlayerId();
						return GetTargetsInPlayer(playerId, _actorId, _sortType, _count);
					}
				}
				else
				{
					return GetTargetsInPlayer(model.info.ownerPlayerId, _actorId, _sortType, _count);
				}
			}
			
			return GetTargetInPlayers(actor, _sortType, _count);
		}

		/**
		 *  @fn		GetNearTarget
		 *  @brief	一番近い客観キャラクター取得
		 *  @param	_actorId	取得条件客観キャラクターID
		 *  @param	_type		取得対象タイプ
		 *  @return	取得した客観キャラクター
		 */
		public override Actor GetNearTarget( string _actorId, CharacterConst.PartyType _type )
		{
			// Same routing as GetTargets, sorted ascending and limited to one; null when nothing
			// qualifies.
			List<Actor> list = GetTargets(_actorId, _type, BattleConst.TargetSort.SORT_ASC, BattleConst.TargetCount.MAX_1);
			if (list.Count > 0)
			{
				return list[0];
			}
			return null;
		}



		/**
		 *  @fn		GlobalNotifyShowCharacterSerif
		 *  @brief	キャラクターセリフ表示通知操作
		 *  @param	key				セリフキー
		 *  @param	_isOnePlay		1回だけ表示させる場合true
		 *  @param	_actorId		対象客観キャラクターID
		 */
		[GlobalNotification]
		override public void GlobalNotifyShowCharacterSerif( int key, bool _isOnePlay, string _actorId = null )
		{
			// Nothing is shown while a story is playing.
			if (isStoryPalying) return;

			Actor actor = null;
			List<Actor> actors = new List<Actor>();
			// A named actor is searched only among player actors. Without a name, the player party
			// is shuffled and the first view that accepts the line shows it.
			if (!string.IsNullOrEmpty(_actorId))
			{
				actor = FindPlayerActor( _actorId );
				if (actor == null) return;

				actors.Add(actor);
			}
			else
			{
				actors.AddRange(partyManager.playerParty);
				actors = actors.Shuffle();
			}

			CharacterBaseView view = null;
			for (int i = 0; i < actors.Count; i++)
			{
				actor = actors[i];
				view = actor.view as CharacterBaseView;
				if (view && view.ShowSerifText(key, _isOnePlay))
				{
					break;
				}
			}

			// After the loop, view is the one that showed the line, or the last one tried if none
			// did; that view drops the key so the line is not shown again.
			if (_isOnePlay && actor && view)
			{
				view.RemoveSerifText(key);
			}
		}

		/**
		 *  @fn		GlobalNotifyArrowCreate
		 *  @brief	弓矢トータル動作生成
		 *  @param	_attackActorId	攻撃客観キャラクターID
		 *  @param	_defenceActorId	防御客観キャラクターID
		 */
		[GlobalNotification]
		override public void GlobalNotifyArrowCreate( string _attackActorId, string _defenceActorId )
		{
			// Both actors are looked up in this model first, then among players; if either is
			// missing, no arrow is made.
			Actor attackActor = FindActor(_attackActorId);
			if (attackActor == null)
			{
				attackActor = FindPlayerActor(_attackActorId);
				if (attackActor == null) return;
			}

			CharacterBaseController attackController = attackActor.controller as CharacterBaseController;

			Actor defenceActor = FindActor(_defenceActorId);
			if (defenceActor == null)
			{
				defenceActor = FindPlayerActor(_defenceActorId);
				if (defenceActor == null) return;
			}

			CharacterBaseController defenceController = defenceActor.controller as CharacterBaseController;


			GameObject arrowPrefab = Singleton<EffectManager>.Instance.Get(attackController.view.GetAttackEffectPath());
			if (arrowPrefab == null) return;

			arrowPrefab.transform.localPosition = attackController.view.Emitter.position;

			MoveLinear move = arrowPrefab.GetComponent<MoveLinear>();
			if (move == null)
			{
				move = arrowPrefab.AddComponent<MoveLinear>();
			}

			// The arrow becomes its own actor with no controller so the model updates it until
			// NotifyUpdateArrowEnd removes it.
			ActorModel arrowModel = new ActorModel(CreateActorId());
			Actor arrowActor = new Actor(arrowModel, move, null);

			AttackInformation atkInfo = attackController.model.atkInfo;
			// The attack parameters are captured at launch, so the hit check uses values from
			// firing time.
			atkInfo.parameter = attackController.model.AffectParameter();

			move.SetTarget(defenceController.view.transform);
			NotifyUpdateArrowEnd(attackController.ActorId, move, arrowActor, atkInfo);

			// Magic and rear formations override the arrow speed; other types keep MoveLinear's
			// own speed.
			if (attackController.model.info.type == CharacterConst.FormationType.MAGIC)
			{
				move.Speed = 1f;
			}
			if (attackController.model.info.type == CharacterConst.FormationType.REAR)
			{
				move.Speed = 2f;
			}

			AddActor(arrowActor);
		}

		/// <summary>
		/// On arrival, the hit check is posted only if the attacker still exists; offline, an
		/// attacker owned by the local or an NPC player also counts. The arrow actor is removed
		/// either way.
		/// </summary>
		private void NotifyUpdateArrowEnd( string _actorId, MoveLinear _moveLinear, Actor _actor, AttackInformation _atkInfo )
		{
			if (_moveLinear == null) return;

			_moveLinear.OnUpdateEndDelegate =
			delegate ()
			{
				Actor attackActor = FindActor(_actorId);

				if (IsOffline && (attackActor == null))
				{
					ConnectBattlePlayer player = FindPlayerForActorId(_actorId);
					if (player != null)
					{
						if (player.IsLocal || player.IsNpc)
						{
							attackActor = player.GetActor(_actorId);
						}
					}
				}

				if (attackActor != null)
				{
					Singleton<NotificationCenter>.Instance.PostNotification( "GlobalNotifyAttackHitCheck",
																			new object[] { _atkInfo } );
				}

				if (_actor != null)
				{
					RemoveActorWithId( _actor.ActorId );
				}
			};
		}


		/// <summary>
		/// This and the wrappers below it post one IChangeParamListener call each through the
		/// inherited notify handler; the model keeps no UI state of its own.
		/// </summary>
		public void CreateLocalCharacterIcon( CharacterBaseModel _model, int _combo )
		{
			notify.Notify<IChangeParamListener>((_listener) =>
				{
					_listener.NotifyAddCharacterIcon(_model, _combo);
				}
			);
		}

		public void CreateBossIcon( CharacterBaseModel _model, int _max, int _first, int _second )
		{
			notify.Notify<IChangeParamListener>((_listener) =>
				{
					_listener.NotifyAddBossIcon(_model, _max, _first, _second);
				}
			);
		}

		public void CreatePlayerInfo( int _playerId, string _name, int _level, int _iconId, int _frameId, bool _isLocal, int _placement )
		{
			notify.Notify<IChangeParamListener>((_listener) =>
				{
					_listener.NotifyAddPlayerInfo(_playerId, _name, _level, _iconId, _frameId, _isLocal, _placement);
				}
			);
		}

		public void RemovePlayerInfo( int _playerId )
		{
			notify.Notify<IChangeParamListener>((_listener) =>
				{
					_listener.NotifyRemovePlayerInfo(_playerId);
				}
			);
		}

		public void ChangeBattleStartButton( int _playerId, string _key )
		{
			notify.Notify<IChangeParamListener>((_listener) =>
				{
					_listener.NotifyChangeBattleStartButton(_playerId, _key);
				}
			);
		}

		public void ChangeBattleReadyIcon( int _playerId, bool _isReady )
		{
			notify.Notify<IChangeParamListener>((_listener) =>
				{
					_listener.NotifyChangeBattleReadyIcon(_playerId, _isReady);
				}
			);
		}

		public void ShowEmoticon( int _playerId, string _symbol )
		{
			notify.Notify<IChangeParamListener>((_listener) =>
				{
					_listener.NotifyShowEmoticon(_playerId, _symbol);
				}
			);
		}

		public void UpdatePlayerLife( int _playerId, int _max, int _current, bool _isAnimation )
		{
			notify.Notify<IChangeParamListener>((_listener) =>
				{
					_listener.NotifyUpdateLife(_playerId, _max, _current, _isAnimation);
				}
			);
		}

		public void UpdateBreakGuage( int _max, int _current, bool _isAnimation )
		{
			notify.Notify<IChangeParamListener>((_listener) =>
				{
					_listener.NotifyUpdateBreakGuage(_max, _current, _isAnimation);
				}
			);
		}

		/// <summary>
		/// STYLE_E is the default color when the caller gives none.
		/// </summary>
		public void LogMessage( string _name, string _message, StyledText.COLORS _color = StyledText.COLORS.STYLE_E )
		{
			notify.Notify<IChangeParamListener>((_listener) =>
				{
					_listener.NotifyShowLogMessage(_name, _message, _color);
				}
			);
		}

		public void ShowRoarEffect()
		{
			notify.Notify<IChangeParamListener>((_listener) =>
				{
					_listener.NotifyBossRoarEffect();
				}
			);
		}
	}

}
