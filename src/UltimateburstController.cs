/*
 * Runs the ultimate burst sequence in battle as a phase machine. SetUltimateburstId picks the
 * skill and gathers the main actor plus party members that share that ultimate.
 * SetNextPhase(ULTIMATEBURST_START) then registers with the Scheduler and chains into the cut-in,
 * which pauses the battle, moves actors and effects about 1000 units below the field and plays a
 * camera path. Camera path events place the supporting members, and the end of the path restores
 * them, resumes the battle and starts the skill logic. Run drives that logic until it completes;
 * the end phase then restores the UI and posts GlobalNotifyUltimateburstEnd.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

/// <summary>必殺技演出の流れを統括する</summary>
/// 必殺技トリガー表示から演出終了までを管理する
namespace Saga
{
	public class UltimateburstController : IDisposable, IScheduler
	{
		// 演出の種類
		public enum Phase
		{
			NONE,
			ULTIMATEBURST_START,
			ULTIMATEBURST_CUTIN,
			ULTIMATEBURST_EFFECT,
			ULTIMATEBURST_ATTACK,
			ULTIMATEBURST_END
		}
		
		/// <summary>
		/// Run only acts on ATTACK. Every other phase is entered through SetNextPhase calls made by
		/// the inits and the camera path handlers.
		/// </summary>
		private Phase currentPhase;
		private Phase nextPhase;
		
		/// <summary>
		/// Nothing here changes it; it is sent as the only parameter of the end notification.
		/// </summary>
		public BattleConst.QuestBattlePhase preGamePhase;
		public BattleModel model;
		public int ultimateId { get; private set; }
		public string mainActorId { get; private set; }
		public int mainCharaId { get; private set; }
		public int ultimateTotalParamater { get; private set; }
		
		/// <summary>
		/// Holds controllers. Index 0 is the main actor when its controller is found, followed by
		/// party members that share the ultimate. The cut-in, the effect phase and the camera
		/// events all index into this list.
		/// </summary>
		private List<CharacterBaseController> charaIds;
		private ActorAI effectLogic;
		/// <summary>
		/// Ultimate skills at level 1, keyed by skill ID. AddSkillData fills it, Dispose clears it,
		/// and InitUltimateburstEffect looks up ultimateId here.
		/// </summary>
		private Dictionary<int, Skill> skills = new Dictionary<int, Skill>();
		private Vector3 partyAreaPos = Vector3.zero;
        private Camera burstCamera;
        private GameObject burstCameraTarget;
        private CameraPathAnimator burstCameraPathAnimator;
        private GameObject partyArea;
        private GameObject damageArea;
		private GameObject burstNameBase;
		private UnityEngine.UI.Text burstName;
		private GameObject lockDescription;
		private GameObject burstEffect;
		private float burstNameTimer;

		/// <summary>
		/// Holds the fast, auto and ultimate buttons, which are hidden during the cut-in and shown
		/// again at the end.
		/// </summary>
		private GameObject[] buttons = new GameObject[3];

		/// <summary>
		/// For example, ID 12 gives a path ending in "EF_Battle_12".
		/// </summary>
		public static string GetEffectPath(int _ultimateId)
		{
			return "Additional/Effects/Battle/UltimateBurst/Prefab/EF_Battle_" + _ultimateId;
		}

		/// <summary>
		/// Must run before any phase. It caches scene objects by hierarchy path, hides the burst
		/// name and burst camera, and loads the player party's ultimates. GameObject.Find returns
		/// null for a missing object, so the lookups that are dereferenced right away (name text,
		/// lock description, camera path, burst camera) need those objects to exist.
		/// </summary>
		public void Init(BattleModel _model)
		{
			model = _model;
			mainActorId = null;
			damageArea       = GameObject.Find("UIRoot/DamageArea");
			buttons[0]    	 = GameObject.Find("UIRoot/ButtonFast");
			buttons[1]    	 = GameObject.Find("UIRoot/ButtonAuto");
			buttons[2]    	 = GameObject.Find("UIRoot/UIUltimateButton");
			partyArea        = GameObject.Find("UIRoot/PartyArea");
			burstNameBase    = GameObject.Find("UIRoot/BurstName");
			burstName        = GameObject.Find("UIRoot/BurstName/Name").GetComponent<UnityEngine.UI.Text>();
			lockDescription  = GameObject.Find("UIRoot/UIPopupRoot/LockedDescription").gameObject;
			if(burstNameBase != null)burstNameBase.SetActive(false);
            burstCameraPathAnimator = GameObject.Find("UltimateBurst").GetComponent<CameraPathAnimator>();
            burstCameraTarget = GameObject.Find("BurstCameraTarget");
            burstCamera = GameObject.Find("BurstCamera").GetComponent<Camera>();
			burstCamera.gameObject.SetActive(false);
			AddSkillData( CharacterConst.PartyType.PLAYER );
		}
		
		/// <summary>必殺技ゲージ爆発演出の場合,必殺技用のスキルリストに代入(プレイヤー側の場合)</summary>
		public void AddSkillData( CharacterConst.PartyType _type )
		{
			Actor actor = null;
			List<Actor> party = ( _type == CharacterConst.PartyType.PLAYER ) ? model.partyManager.playerParty : model.partyManager.enemyParty;
			for( int i = 0;i < party.Count;i++ ){
				actor = party[i];
				if( actor == null )continue;
				CharacterBaseModel charaModel = actor.model as CharacterBaseModel;
				int skillId = charaModel.info.ultimeteSkillId;
				if( skillId != 0 && !skills.ContainsKey( skillId ) ){
					Skill skill = new Skill();
					skill.SkillUpdate( skillId,1,SkillConst.Type.TYPE_ULTIMATE );
					skills[skillId] = skill;
				}
			}
		}

		/// <summary>
		/// After this, skills is empty, so the lookup in InitUltimateburstEffect needs AddSkillData
		/// to run again first.
		/// </summary>
		public void Dispose()
		{
			skills.Clear();
			Singleton<Scheduler>.Instance.RemoveScheduler( this );
			Singleton<Scheduler>.Instance.RemoveUpdate();
		}
		
		private void ChangePhase()
		{
			switch( nextPhase ){
				case Phase.ULTIMATEBURST_START:
					InitUltimateburstStart();
					break;
				case Phase.ULTIMATEBURST_CUTIN:
					InitUltimateburstCutIn();
					break;
				case Phase.ULTIMATEBURST_EFFECT:
					InitUltimateburstEffect();
					break;
				case Phase.ULTIMATEBURST_END:
					InitUltimateburstEnd();
					break;
				default:
					break;
			}
			// currentPhase is copied from the nextPhase field after the init returns. A chain such
			// as START → CUTIN therefore leaves currentPhase at the last phase requested, CUTIN.
			currentPhase = nextPhase;
		}
		
		/// <summary>
		/// Outside connect battles, ATTACK also runs the main ultimate logic. It passes the skill
		/// AI's wave results to BattleLogicManager and moves to END once the skill completes. It
		/// hides the burst name when the deltaTime total reaches 3 seconds.
		/// </summary>
		public void Run()
		{
			switch( currentPhase ){
				case Phase.ULTIMATEBURST_ATTACK:
					if(!( model is ConnectBattleModel )){
						Singleton<BattleLogicManager>.Instance.RunUltimateMain();
					}
					Singleton<BattleLogicManager>.Instance.AddRange( effectLogic.RunBattleWaveMain() );
					BattleSkillAI logic = effectLogic as BattleSkillAI;
					if( logic.IsComplete() ){
						SetNextPhase( Phase.ULTIMATEBURST_END );
					}
					burstNameTimer += Time.deltaTime;
					if(burstNameTimer >= 3.0f)
					{
						if(burstNameBase != null)burstNameBase.SetActive(false);
					}
					break;
				case Phase.ULTIMATEBURST_EFFECT:
					break;
			}
		}
		
		/// <summary>
		/// The new phase's init runs at once, and an init may chain further phases before this call
		/// returns.
		/// </summary>
		public void SetNextPhase( Phase _phase )
		{
			nextPhase = _phase;
			ChangePhase();
		}
		
		/// <summary>必殺技開始演出の初期化</summary>
		private void InitUltimateburstStart()
		{
			// InitUltimateburstEnd and Dispose remove this registration again.
			Singleton<Scheduler>.Instance.AddScheduler( this );

			SetNextPhase( Phase.ULTIMATEBURST_CUTIN );
		}

		/// <summary>必殺技カットイン演出の初期化</summary>
		private void InitUltimateburstCutIn()
		{
			// Saved before the early exits, so END, which moves partyArea back to partyAreaPos,
			// gets the current position even when the cut-in is skipped.
			partyAreaPos = partyArea.transform.position;
			Actor actor = this.model.FindActor( charaIds[0].ActorId );
			// A missing or defeated main actor, or no active enemies, goes straight to END without
			// pausing or moving anything.
			if( actor == null ){
				SetNextPhase( Phase.ULTIMATEBURST_END );
				return;
			}
			CharacterBaseModel model = actor.model as CharacterBaseModel;
			if( model.IsDefeat() ){
				SetNextPhase( Phase.ULTIMATEBURST_END );
				return;
			}
			if( this.model.GetActiveCount( CharacterConst.PartyType.ENEMY ) <= 0 ){
				SetNextPhase( Phase.ULTIMATEBURST_END );
				return;
			}
			//必殺技予備動作だけ止めて次へ（仕様変更　1.5.0
			for( int i = 0; i < charaIds.Count; i++ ){
				Actor act = this.model.FindActor( charaIds[i].ActorId );
				if( act != null ){
					// Burst members are exempted from the SKILL pause that follows, and any skill
					// AI they are running is cancelled.
					act.SetIgnorePause( Actor.PauseLevel.SKILL );
					BattleSkillAI logic = act.CurrentLogic as BattleSkillAI;
					if( logic != null ){
						logic.Cancel();
					}
				}
			}
			this.model.Pause( Actor.PauseLevel.SKILL );

			burstCamera.gameObject.SetActive(true);
			
			CharacterBaseView charaView = actor.view as CharacterBaseView;
			charaView.HideLife();
			charaView.BackupCharacterLocation();
			// The main actor is moved 1000 units down, where the camera path (y -1000) and the
			// camera target 1.5 units above it (y -998.5) are placed.
			charaView.transform.position = new Vector3(0, charaView.transform.position.y - 1000, 0);
			charaView.transform.rotation = Quaternion.identity;
			charaView.SetAilmentEffectLayer( LayerMask.NameToLayer( "FieldObjectMask" ) );
			charaView.LifeCanvas.gameObject.SetLayerRecursively( LayerMask.NameToLayer( "FieldObjectMask" ) );
			model.SetAnimation( CharacterConst.CharacterState.BURST );
			
			Vector3 burstTargetPos = new Vector3( 0, -998.5f, 0 );
			burstCameraTarget.transform.position = burstTargetPos;
			burstCameraPathAnimator.gameObject.transform.position = new Vector3( 0, -1000f, 0 );
			// Both handlers are removed in NotifyUltimateBurstFinished; a cut-in that exits early
			// never subscribes them.
			burstCameraPathAnimator.AnimationFinishedEvent += NotifyUltimateBurstFinished;
			burstCameraPathAnimator.AnimationCustomEvent += NotifyUltimateBurstEvent;
			burstCameraPathAnimator.Play();
			
			GameObject effecttitle = Singleton<EffectManager>.Instance.Get( "Additional/Effects/Battle/UltimateBurst/Prefab/EF_BurstName" );
			if( effecttitle != null ){
				var canvas = effecttitle.GetComponent<Canvas>();
				if( canvas != null ){
                    canvas.worldCamera = GameObject.Find("UICamera").GetComponent<Camera>();
				}
				effecttitle.SetActive(true);
			}

			burstEffect = Singleton<EffectManager>.Instance.Get("Additional/Effects/Battle/UltimateBurst/Prefab/EF_Ultimateburst");
			if(burstEffect != null)
			{
				// The effect has five slots, Tri_Chara_0 to Tri_Chara_4. Slot j shows burst member
				// j's standing material, and unused slots have their textures cleared and are
				// hidden, so members beyond the fifth get no slot.
				for( int j = 0 ; j < 5 ; j++){
					var halftoneReference = burstEffect.transform.FindChild("Tri_Chara_" + j);
					var charaObj = halftoneReference.gameObject;
					var rend = charaObj.GetComponent<Renderer>();
					if(j < charaIds.Count)
					{
						Character data = charaIds[j].model.info;
						Character.CreateStandingMaterial(data.characterId, data.DisplayLevel, null, rend.material);
						charaObj.SetActive(true);
					}
					else
					{
						rend.material.SetTexture(Shader.PropertyToID("_MainTex"), null);
						rend.material.SetTexture(Shader.PropertyToID("_MaskTex"), null);
						charaObj.SetActive(false);
					}
				}
				burstEffect.transform.position = new Vector3(0, -1000f, 0);
				burstEffect.SetActive(true);
				burstEffect.gameObject.SetLayerRecursively( LayerMask.NameToLayer( "FieldObject" ) );
			}

			for(int i = 0 ; i < 3 ; i++)
			{
				if( buttons[i] != null )buttons[i].SetActive(false);
			}
			// Saved again, then the party area is moved 2000 units up, off screen.
			partyAreaPos = partyArea.transform.position;
			partyArea.transform.position = new Vector3(0, 2000, 0);
			damageArea.SetActive(false);
			if(lockDescription != null)lockDescription.SetActive(false);

			SoundPlayer.Instance.PlayCharacterVoice( model.info.characterId, CharacterConst.VoiceType.BURST, false );
		}

		/// <summary>必殺技エフェクト開始演出の初期化</summary>
		private void InitUltimateburstEffect()
		{
			damageArea.SetActive(true);
			if( this.model.GetActiveCount( CharacterConst.PartyType.ENEMY ) <= 0 ){
				SetNextPhase( Phase.ULTIMATEBURST_END );
				return;
			}
			// The indexer needs ultimateId to have been added by AddSkillData; the checks below
			// only cover a stored null skill or a missing param.
			Skill skill = skills[ultimateId];
			if( skill == null || skill.param == null ){
				SetNextPhase( Phase.ULTIMATEBURST_END );
				return;
			}
			Actor actor = this.model.FindActor( charaIds[0].model.actorId );
			BattleSkillAI logic = new BattleSkillAI( this.model,actor,skill,true );
			effectLogic = logic;
			Singleton<BattleLogicManager>.Instance.AddRange( effectLogic.RunBattleWaveMain() );
			
			// Counts every enabled party member whose ultimate matches and moves each enabled
			// member back to the FieldObject layer. With 3 matches the combo is 1 + 3/10 = 1.3;
			// with 0 or 1 it stays 1.0.
			int sameUltimateCharaCount = 0;
			List<Actor> burstParty = ( charaIds[0].model.partyType == CharacterConst.PartyType.ENEMY ) ? model.partyManager.enemyParty : model.partyManager.playerParty;
			foreach( Actor member in burstParty ){
				if(!member.controller.IsEnable())continue;
				CharacterBaseController memberController = member.controller as CharacterBaseController;
				memberController.view.gameObject.SetLayerRecursively( LayerMask.NameToLayer( "FieldObject" ) );
				if(memberController.model.info.ultimeteSkillId == ultimateId)sameUltimateCharaCount++;
			}
			if(sameUltimateCharaCount > 1){
				logic.SetUltimateCombo(1.0f + ((float)sameUltimateCharaCount / 10.0f));
			}else{
				logic.SetUltimateCombo(1.0f);
			}

			if( burstEffect != null )burstEffect.SetActive(false);
			if (burstNameBase != null)
			{
				burstName.text = skill.skillName;
				burstNameBase.SetActive(true);
			}
			burstNameTimer = 0.0f;
			SetNextPhase( Phase.ULTIMATEBURST_ATTACK );
		}
		
		/// <summary>必殺技演出終了演出の初期化</summary>
		private void InitUltimateburstEnd()
		{
			// Shows the buttons again, moves the party area back, stops scheduling, and posts
			// preGamePhase as the notification's single parameter.
			if (burstNameBase != null)burstNameBase.SetActive(false);
			for(int i = 0 ; i < 3 ; i++)
			{
				if( buttons[i] != null )buttons[i].SetActive(true);
			}
			partyArea.transform.position = partyAreaPos;
			Singleton<Scheduler>.Instance.RemoveScheduler( this );
			object[] param = new object[1];
			param[0] = preGamePhase;
			Singleton<NotificationCenter>.Instance.PostNotification("GlobalNotifyUltimateburstEnd", param);
		}
		
		/// <summary>
		/// Resets the member list and the total for a new burst. ultimateId must be set first,
		/// which SetUltimateburstId does before calling this. Members come from the main actor's
		/// own party, skipping the main actor and members that cannot use skills.
		/// </summary>
		public void SetUltimateburstCharaIds( string _mainActorId )
		{
			mainActorId = _mainActorId;
			ultimateTotalParamater = 0;
			charaIds = new List<CharacterBaseController>();
			Actor actor = model.FindActor( _mainActorId );
			CharacterBaseController controller = actor.controller as CharacterBaseController;
			if( controller != null ){
				charaIds.Add( controller );
			}
			List<Actor> party = model.partyManager.playerParty;
			if (controller.model.partyType == CharacterConst.PartyType.ENEMY)
			{
				party = model.partyManager.enemyParty;
			}
			string actorId = null;
			for( int i = 0;i < party.Count;i++ ){
				actorId = party[i].ActorId;
				if( actorId.Equals( _mainActorId ) )continue;
				Actor member = model.FindActor( actorId );
				CharacterBaseController memberController = member.controller as CharacterBaseController;
				if( !memberController.model.IsEnableSkill() )continue;
				if( ultimateId == memberController.model.info.ultimeteSkillId ){
					charaIds.Add( memberController );
					// The total only adds the supporting members, not the main actor, and it
					// starts from zero for each burst.
					ultimateTotalParamater += memberController.model.info.totalPower;
				}
			}
		}
		
		/// <summary>
		/// Returns model IDs in charaIds order, main actor first when its controller was found.
		/// </summary>
		public List<int> GetUltimateburstCharaIds()
		{
			List<int> ids = new List<int>();
			foreach( CharacterBaseController chara in charaIds ){
				ids.Add(chara.model.id);	
			}
			return ids;
		}
		
		/// <summary>必殺技のIDをセットする</summary>
		public void SetUltimateburstId( int _ultimateId, int _characterId, string _actorId )
		{
			ultimateId = _ultimateId;
			mainCharaId = _characterId;
			SetUltimateburstCharaIds( _actorId );
		}

		// カメラ動かすのが終了したらバトル再開
		private void NotifyUltimateBurstFinished( )
		{
			burstCameraPathAnimator.Stop();
			burstCameraPathAnimator.AnimationFinishedEvent -= NotifyUltimateBurstFinished;
			burstCameraPathAnimator.AnimationCustomEvent -= NotifyUltimateBurstEvent;
			burstCamera.gameObject.SetActive(false);
			
			for(int i = 0;i < charaIds.Count; i++)
			{
				CharacterBaseView view = charaIds[i].view;
				view.RestoreCharacterLocation();
				charaIds[i].model.SetAnimationIdle();
				charaIds[i].view.SetAilmentEffectLayer( LayerMask.NameToLayer( "FieldObject" ) );
				charaIds[i].view.LifeCanvas.gameObject.SetLayerRecursively( LayerMask.NameToLayer( "FieldObject" ) );
			}
			model.Resume( Actor.PauseLevel.SKILL );

			SetNextPhase( Phase.ULTIMATEBURST_EFFECT );
			if( Tutorials.Tutorial.isAvailable ){
				Actor chara = model.FindActor( string.Empty );
				if( chara != null && chara.model == null ){
					CharacterBaseView view = chara.view as CharacterBaseView;
					view.EnableAnimation( true );
				}
			}
		}
		
		/// <summary>
		/// Any event value other than "end" is read as an index into charaIds; values past the end
		/// are ignored.
		/// </summary>
		private void NotifyUltimateBurstEvent(string _value)
		{
			if(_value.Equals("end"))
			{
				NotifyUltimateBurstFinished();
			}
			else
			{
				int order = Extensions.ToInt(_value);
				if(order < charaIds.Count)
				{
					charaIds[order].view.BackupCharacterLocation();
					// Members alternate sides and step further out and back every three: order 1
					// gives x 1.8, z -0.5; order 3 gives x 3.6 (odd, so positive), z -1.0; order 4
					// gives x -3.6, z -1.0.
					float x = 1.8f + 1.8f * (order / 3);
					if(order % 2 == 0)x *= -1;
					float z = -0.5f - (0.5f * (order / 3));
					charaIds[order].view.transform.position = new Vector3(x, charaIds[order].view.transform.position.y - 1000, z);
					charaIds[order].view.transform.rotation = Quaternion.identity;
					charaIds[order].model.SetAnimation(CharacterConst.CharacterState.BURST);
					charaIds[order].view.SetAilmentEffectLayer(LayerMask.NameToLayer("FieldObjectMask"));
					charaIds[order].view.LifeCanvas.gameObject.SetLayerRecursively(LayerMask.NameToLayer("FieldObjectMask"));

					// Each placed member gets a burst emitter at its own spot, 1000 units below
					// the field.
					GameObject burstEmitter = Singleton<EffectManager>.Instance.Get("Additional/Effects/Battle/UltimateBurst/Prefab/EF_Burst");
					if( burstEmitter != null ){
						burstEmitter.transform.position = new Vector3(x,-1000,z);
						burstEmitter.SetActive(true);
					}
				}
			}
		}
	}
}
