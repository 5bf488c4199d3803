/*
 * Queues battle commands produced by actor AIs and passive skills, converts them to and from
 * dictionary packets, and dispatches them to actor controllers. The Run* methods ask each AI for
 * its commands and append them to the singleton instance's queue. ExecuteCommand later drains that
 * queue in insertion order, running each command on the matching actor's controller and then
 * clearing it. ConvertToPacket flattens the queue and turns enum parameters into ints;
 * ConvertToBattleCommand rebuilds typed parameters from a received entry, so the two work as a
 * pair. The Run* methods read model, so SetBattleModel must be called before them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Saga
{
	/// <summary>
	/// コマンドインプットマネージャー
	/// </summary>
	public class BattleLogicManager : Singleton<BattleLogicManager>
	{
		/// <summary>
		/// Pending commands in the order they were added; executeCommand runs them in that order
		/// and then empties the list.
		/// </summary>
		private List<BattleCommand>				commands;
		private List<BattleCommand>				removes;
		/// <summary>
		/// The same dictionary is cleared and refilled by every ConvertToPacket call, so a caller
		/// must finish with a returned packet before converting again.
		/// </summary>
		private Dictionary<string,object>		commandPacket;

		public BattleModel model;

		public BattleLogicManager()
		{
			commands = new List<BattleCommand>();
			removes = new List<BattleCommand>();
			commandPacket = new Dictionary<string, object>();
		}


		/// <summary>
		/// 解放
		/// </summary>
		public void Dispose()
		{
			commands.Clear();
			removes.Clear();
			commandPacket.Clear();
			model = null;
		}

		/// <summary>
		/// コマンド一覧を追加
		/// </summary>
		/// <param name="list">List.</param>
		public void AddRange(List<BattleCommand> list)
		{
			if (list != null) {
				commands.AddRange(list);
			}
		}

		/// <summary>
		/// コマンドを追加する
		/// </summary>
		/// <param name="command">Command.</param>
		public void AddCommand(BattleCommand command)
		{
			if (command != null) {
				commands.Add(command);
			}
		}

		/// <summary>
		/// コマンドリストを削除
		/// </summary>
		/// <param name="list">List.</param>
		public void RemoveRange(List<BattleCommand> list)
		{
			// The list must not be null. List.Remove drops only the first equal entry, so a
			// command queued twice is still queued once after one removal.
			for (int i = 0; i < list.Count; ++i) {
				commands.Remove(list[i]);
			}
		}

		/// <summary>
		/// コマンドを削除する
		/// </summary>
		/// <param name="command">Command.</param>
		public void RemoveCommand(BattleCommand command)
		{
			commands.Remove(command);
		}

		public int RemoveAllCommand(string _actorId)
		{
			// Removes every queued command whose actorId equals the given id under
			// string.CompareTo, which is culture-sensitive, and returns how many commands remain.
			commands.RemoveAll(x => x.actorId.CompareTo(_actorId)==0);
			return commands.Count;
		}

		public BattleCommand ConvertToBattleCommand(Dictionary<string, object> _command)
		{

			// All three keys must be present because the indexer throws on a missing key. A
			// "param" value that is not a List<object> gives the command an empty parameter list.
			string actorId = _command["actorId"].ToString();
			string method = _command["method"].ToString();
			List<object> param = _command["param"] as List<object>;

			if (param == null) {
				return new BattleCommand(actorId, method, new List<object>());
			}

			List<object> convParam = new List<object>();
			
			// Each case rebuilds the argument types that the named controller method expects, by
			// position. For example, CalculateCharacterBase.Damage packs ChangePhaseDamage as
			// actor id, damage, critical flag, attack type, effect path, heavy flag, skill point,
			// element and bonus. Methods not listed here, such as SetAnimationIdle, get an empty
			// list.
			switch(method) {
			case "ChangePhaseWaveMove":		//引数型:float,float,float
			case "ChangePhaseMove":			//引数型:float,float,float
			case "SetLookAt":				//引数型:float,float
			case "SetSlerpLookAt":			//引数型:float,float
			case "AddSkillPoint":			//引数型:float
			case "SetSkillInterval":		//引数型:float
			case "SetAttackInterval":		//引数型:float
				for(int i=0; i<param.Count; ++i) {
					convParam.Add( param[i].ToFloat() );
				}
				break;

			case "ChangePhaseAttack":		//引数型:float,float,float,List(string),bool
				convParam.Add(param[0].ToFloat());
				convParam.Add(param[1].ToFloat());
				convParam.Add(param[2].ToFloat());
				// The fourth parameter must itself be a List<object>; each of its elements is
				// turned into a string.
				List<object> paramList = param[3] as List<object>;
				List<string> strList = new List<string>();
				for(int i=0; i<paramList.Count; ++i) {
					strList.Add(paramList[i].ToString());
				}
				convParam.Add(strList);
				convParam.Add(Convert.ToBoolean(param[4]));
				break;

			case "SetAnimation":			//引数型:CharacterConst.CharacterState
				// Turns the int that ConvertToPacket sends back into a CharacterState.
				convParam.Add((CharacterConst.CharacterState)param[0].ToInt());
				break;

			case "RemoveEffectParam":
			case "AddAilment":				//引数型:global::SkillConst.StatusAliment,BattleConst.AttackType,float,int,int,float
			case "RemoveAilment":			//引数型:global::SkillConst.StatusAliment,BattleConst.AttackType,float,int,int,float
			case "AddEffectParam":			//引数型:int,int,SkillConst.TargetType,SkillConst.TargetSide,int,int,float
			case "AddTolerance":			//引数型:global::SkillConst.StatusAliment,float,int
			case "SetNextAction":			//引数型:int
			case "SetTargetPlayer":			//引数型:int
			case "CreateSkillNotification":	//引数型:int
			case "AddHp":					//引数型:int
				for(int i=0; i<param.Count; ++i) {
					convParam.Add( param[i].ToInt() );
				}
				break;

			case "Heal":					//引数型:string,int
			case "ChangePhaseRevive":		//引数型:string,int
				convParam.Add( param[0].ToString() );
				convParam.Add( param[1].ToInt() );
				break;

			case "ChangePhaseDefeat":		//引数型:string
			case "ShowEffectRoot":			//引数型:string
				convParam.Add( param[0].ToString() );
				break;

			case "ChangePhaseDamage":		//引数型:string,int,bool,int,string,bool,float,int,int
				convParam.Add( param[0].ToString() );
				convParam.Add( param[1].ToInt() );
				convParam.Add( Convert.ToBoolean(param[2]) );
				convParam.Add( param[3].ToInt() );
				convParam.Add( param[4].ToString() );
				convParam.Add( Convert.ToBoolean(param[5]) );
				convParam.Add( param[6].ToFloat() );
				convParam.Add( param[7].ToInt() );
				convParam.Add( param[8].ToInt() );
				break;

			case "Ultimateburst":			//引数型:string,float,float,float,float,float,float,float
				convParam.Add( param[0].ToString() );
				convParam.Add( param[1].ToFloat() );
				convParam.Add( param[2].ToFloat() );
				convParam.Add( param[3].ToFloat() );
				convParam.Add( param[4].ToFloat() );
				convParam.Add( param[5].ToFloat() );
				convParam.Add( param[6].ToFloat() );
				convParam.Add( param[7].ToFloat() );
				break;

			case "SetAnimationIdle":		//引数型:なし
				break;
			}
			BattleCommand result = new BattleCommand(actorId, method, convParam);
			return result;
		}

		/// <summary>
		/// バトル実行用にコマンドリストをパケットに変換する
		/// </summary>
		/// <returns>The to packet.</returns>
		/// <param name="_roomId">Room identifier.</param>
		public Dictionary<string, object>		ConvertToPacket(int _roomId)
		{
			// The shared packet is cleared before the empty checks, so it is also left empty
			// whenever null is returned.
			commandPacket.Clear();

			if (commands.Count <= 0) {
				return null;
			}

			List<BattleCommand> cmds = new List<BattleCommand> (commands);
			// The interval commands are removed only from this copy, so they stay queued and still
			// run locally. If the queue held nothing else, null is returned.
			cmds.RemoveAll (s => "SetSkillInterval".Equals (s.method) || "SetAttackInterval".Equals(s.method));
			if (cmds.Count <= 0) {
				return null;
			}

			commandPacket.Add ("room_id", _roomId);

			List<Dictionary<string, object>> commandList = new List<Dictionary<string, object>> ();
			for (int i = 0; i < cmds.Count; ++i) {
				object[] param = new object[cmds[i].param.Count];
				for (int j = 0; j < cmds[i].param.Count; ++j) {
					Type t = cmds[i].param[j].GetType();
					// Values of these six enum types are sent as ints; for example, SetAnimation's
					// CharacterState goes out as its number and ConvertToBattleCommand casts it
					// back. Every other value is passed through unchanged.
					if ( t == typeof(CharacterConst.CharacterState)
					||   t == typeof(CharacterConst.Parameter)
					||   t == typeof(BattleConst.AttackType)
					||   t == typeof(BattleConst.EffectParamsType)
					||   t == typeof(BattleConst.Element)
					||   t == typeof(SkillConst.StatusAliment)
					) {
						param[j] = (int)cmds[i].param[j];
					}else {
						param[j] = cmds[i].param[j];
					}
				}
				Dictionary<string, object> dic = new Dictionary<string, object>() {
					{"actorId", cmds[i].actorId},
					{"method", cmds[i].method},
					{"param", param},
				};
				commandList.Add (dic);
			}

			commandPacket.Add ("commands", commandList);

			return commandPacket;
		}

		/// <summary>
		/// コマンド実行
		/// </summary>
		/// <param name="_model">Model.</param>
		private void executeCommand(BattleModel _model)
		{
			List<BattleCommand> commandList = commands;
			// The list's own monitor is held while every command runs and the list is cleared.
			lock (commandList) {
				for (int i = 0; i < commandList.Count; ++i) {

					//キャラクター実行
					Actor actor = _model.FindActor(commandList[i].actorId);
					if(actor!=null){
						actor.controller.ExecuteCommand(commandList[i].method, commandList[i].param);
					}
					else{
						ConnectBattleModel ccm = _model as ConnectBattleModel;
						if(ccm!=null){
							actor = ccm.FindPlayerActor(commandList[i].actorId);
							if(actor!=null){
								actor.controller.ExecuteCommand(commandList[i].method, commandList[i].param);
							}
						}
					}
				}
				// After this Clear the queue is empty, and it also discards the commands that had
				// no matching actor.
				commandList.Clear();
			}
		}

		/// <summary>
		/// コマンド実行
		/// </summary>
		/// <param name="_model">Model.</param>
		public void ExecuteCommand(BattleModel _model)
		{
			executeCommand(_model);
		}

		/// <summary>
		/// BattleModel情報をセット
		/// </summary>
		/// <param name="_battleModel"></param>
		public void SetBattleModel(BattleModel _battleModel)
		{
			model = _battleModel;
		}

		/// <summary>
		/// ウェーブ処理を実行
		/// </summary>
		public void RunBattleWaveMain() 
		{
			List<BattleCommand> result = new List<BattleCommand>();

			// Characters come first, then skill actors. A null entry, or an actor without a
			// CurrentLogic, adds no commands.
			List<Actor> actorList = model.partyManager.AllCharacterList ();
			actorList.AddRange (model.partyManager.skillActors);
			for(int i = 0; i < actorList.Count; ++i)
			{
				Actor actor = actorList [i];
				ActorAI ai = actor != null ? actor.CurrentLogic : null;
				if (ai != null) {
					result.AddRange(ai.RunBattleWaveMain());
				}
			}
			// The commands go to the singleton's queue, which is this same object when this method
			// is called on the singleton instance.
			Singleton<BattleLogicManager>.Instance.AddRange (result);
		}

		public void RunPassivSkill()
		{
			// With no passive skill list, or an empty one, nothing is queued. Null entries in the
			// list are skipped.
			if (model.passiveSkills == null || model.passiveSkills.Count <= 0) {
				return;
			}
			
			List<BattleCommand> result = new List<BattleCommand>();

			List<BattleSkillAI> passiveSkills = model.passiveSkills;
			for(int i = 0; i < passiveSkills.Count; ++i)
			{
				BattleSkillAI skill = passiveSkills [i];
				if (skill != null) {
					result.AddRange(skill.RunBattleWaveMain());
				}
			}
			Singleton<BattleLogicManager>.Instance.AddRange (result);
		}

		/// <summary>
		/// 必殺技ロジック
		/// </summary>
		public void RunUltimateMain()
		{
			List<BattleCommand> result = new List<BattleCommand>();

			// The enemy party is copied, so adding the skill actors does not change the party's
			// own list. Player characters are not asked here, and each AI's RunBattleWaveMain
			// supplies the commands.
			List<Actor> actorList = new List<Actor>(model.partyManager.enemyParty);
			actorList.AddRange (model.partyManager.skillActors);
			for(int i = 0; i < actorList.Count; ++i)
			{
				Actor actor = actorList [i];
				ActorAI ai = actor != null ? actor.CurrentLogic : null;
				if (ai != null) {
					result.AddRange(ai.RunBattleWaveMain());
				}
			}
			Singleton<BattleLogicManager>.Instance.AddRange (result);
		}
	}
}
