/*
 * Builds and drives the on-screen body of one character, in battle and at home. It creates the
 * object from a loaded prefab, or from a placeholder in debug builds when the asset state is
 * unknown. Init stores the model and runs CreateComponent, which wires the animator, face, shadow,
 * life canvas and the body/weapon CharacterEffect list; most later methods rely on that having
 * run. Each frame Update walks toward the destination set by NotifyStartMove, turns arrival or
 * collision into IDLE plus StartAnimation, and keeps the shadow and shield/barrier effects
 * following the hips. Notify* calls route damage, heal, ailments and defeat through shared helpers
 * such as ShowEffect, EnableAnimation and the color methods, and Dispose resets colors and
 * destroys the extra objects created here.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Frog.AssetBundles;

namespace Saga
{
	/// <summary>
	/// View half of a character actor; the Notify* methods further down are the handlers it exposes
	/// as a notify and parameter-change listener.
	/// </summary>
	public class CharacterBaseView : ActorView,
		NotifyHandler.INotifyListener,
		CharacterBaseModel.IChangeParamListener
	{
		/// <summary>
		/// Callbacks for animation milestones: move end with its stop type, attack hit, skill start
		/// effect end, defeat end, revive end and skill cancel.
		/// </summary>
		public interface IAnimationListener : NotifyHandler.INotifyListener
		{
			void NotifyMoveEnd(BattleConst.CharacterMoveType type);
			void NotifyAttackHit();
			void NotifySkillStartEffectEnd();
			void NotifyDefeatEnd();
			void NotifyReviveEnd();
			void NotifySkillCancel(SkillConst.Type _type);
		}

		/// <summary>
		/// Home-screen listener; OnMouseDown sends it the tapped character's actorId.
		/// </summary>
		public interface IHomeAnimationListener : NotifyHandler.INotifyListener
		{
			void NotifyTapCharacter(string actorId);
		}

		/// <summary>
		/// UpdateMove compares squared distance with the square of this value, so arrival means
		/// within 0.3 units (0.09 squared); NotifyDamage also uses it as the upper bound of its
		/// random depth offset.
		/// </summary>
		protected const float stoppingDistance = 0.3f;

		/// <summary>
		/// Added downward to the velocity each move step for non-flying characters, scaled by the
		/// clamped frame time.
		/// </summary>
		protected const float GRAVITY = 9.8f;

		[HideInInspector]
		protected CharacterBaseModel model;
		[HideInInspector]
		protected CharacterController characterController;
		[HideInInspector]
		protected Animator animator;
		[HideInInspector]
		protected LifeCanvas lifeCanvas;
		[HideInInspector]
		protected GameObject shadow;
		//　移動時用土煙
		[HideInInspector]
		protected GameObject moveDust;

		//MEMO : FindChildを繰り返し使用するのが嫌で用意。
		private Transform hips;

		[HideInInspector]
		public GameObject moveEffect;
		[HideInInspector]
		private CharacterEffect body;
		[HideInInspector]
		private List<CharacterEffect> characterWeapons;
		private CharacterFace characterFace;
		private CharacterDefine defineData;

		/// <summary>
		/// Returns null in non-debug builds when the prefab's loading state is UNKNOWN, and a debug
		/// placeholder in debug builds. Otherwise it instantiates the fetched prefab and makes sure
		/// a CharacterBaseView is attached. The caller still has to call Init.
		/// </summary>
		public static CharacterBaseView CreateCharacter(Character _info, bool _useCache)
		{
			string full_path = Character.GetModelPrefabPath(_info.characterId, _info.DisplayLevel);
			if (ResourceManager.Instance.GetLoadingState(full_path) == AssetBundleManager.LoadingState.UNKNOWN)
			{
				if (Debug.isDebugBuild)
				{
					return DebugCreateCharacter(_info);
				}
				return null;
			}
			GameObject obj = null;
			obj = UnityEngine.Object.Instantiate(ResourceManager.Instance.Fetch<GameObject>(full_path));
			CharacterBaseView cbv = obj.GetComponent<CharacterBaseView>();
			if (cbv == null)
			{
				cbv = obj.AddComponent<CharacterBaseView>();
			}

			return cbv;
		}

		/// <summary>
		/// Builds a bare object holding the components CreateComponent looks up (controller,
		/// renderer, animator, CharacterDefine), with every emitter pointing at the root. It also
		/// adds a floating label showing "characterId_DisplayLevel".
		/// </summary>
		public static CharacterBaseView DebugCreateCharacter(Character _info)
		{
			string name = string.Format("{0}_{1}", _info.characterId, _info.DisplayLevel);
			GameObject obj = new GameObject(name);
		
			CharacterController cc = obj.AddComponent<CharacterController>();
			SkinnedMeshRenderer skr = obj.AddComponent<SkinnedMeshRenderer>();
			Animator anm = obj.AddComponent<Animator>();
			TransformBillboardable tb = obj.AddComponent<TransformBillboardable>();
			tb.reverse = true;
		
			CharacterDefine define = obj.AddComponent<CharacterDefine>();
			define.root = obj.transform;
			define.headEmitter = obj.transform;
			define.faceEmitter = obj.transform;
			define.emitter = obj.transform;
		
			// キャラ名表示
			GameObject text_canvas = new GameObject("dummyName");
		
			Text text = text_canvas.AddComponent<Text>();
			text.font = Resources.GetBuiltinResource(typeof(Font), "Arial.ttf") as Font;
			text.alignment = TextAnchor.MiddleCenter;
			text.fontSize = 20;
			text.color = Color.black;
			text.text = name;
		
			text_canvas.AddComponent<Canvas>();
		
			// Parenting with worldPositionStays false keeps the label's local values, and the 0.01
			// scale on the next line turns the 20-point text into a small world-space label.
			text.transform.SetParent(obj.transform, false);
		
			text_canvas.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
			return obj.AddComponent<CharacterBaseView>();
		}
	
		public CharacterBaseModel characterBaseModel { get { return model; } }
		public CharacterController GetCharacterController { get { return characterController; } }
		public LifeCanvas LifeCanvas { get { return lifeCanvas; } }

		[HideInInspector]
		protected Vector3 destination = Vector3.zero;
		[HideInInspector]
		protected Vector3 velocity = Vector3.zero;
		[HideInInspector]
		protected float walkSpeed = 4.0f;
		protected Vector3 targetPos;
		[HideInInspector]
		protected Vector3 targetPosition = Vector3.zero;

		public Vector3 TargetPosition
		{
			get { return targetPosition; }
			set { targetPosition = value; }
		}


		protected Dictionary<SkillConst.StatusAliment, GameObject> ailmentsEffect = new Dictionary<SkillConst.StatusAliment, GameObject>();

		public GameObject MoveDust { get { return moveDust; } }

		private float collisionTimer = 0;
		private BattleUIView uiView = null;
		private float currentAnimSpeed = 1.0f;

		public Transform Emitter { get { return defineData.emitter; } }
		public Transform Root { get { return defineData.root; } }
		public Transform FaceEmitter { get { return defineData.faceEmitter; } }
		public Transform HeadEmitter { get { return defineData.headEmitter; } }
		/// <summary>
		/// Uses the body emitter when one is defined and otherwise the general emitter;
		/// ShowEffect's BODY cases and UpdateAilmentEffect depend on this fallback.
		/// </summary>
		public Transform BodyEmitter { get { return defineData.bodyEmitter != null ? defineData.bodyEmitter : defineData.emitter; } }
		public Transform Hips { get{ return hips; } }
		private Vector3 hipsStartPosition = new Vector3(0, 0, 0);
		//	撃破演出終了
		public bool isDefeatEnd = false;
		public Vector3 Destination { get { return destination; } set { destination = value; } }
		/// <summary>
		/// Looked up on every access; null when no SkinnedMeshRenderer exists under the character.
		/// </summary>
		public Bounds? bounds
		{
			get
			{
				SkinnedMeshRenderer skr = GetComponentInChildren<SkinnedMeshRenderer>();
				if (skr == null)
				{
					return null;
				}
				return skr.bounds;
			}
		}
		/// <summary>
		/// Filled by BackupCharacterLocation; restoring before any backup moves the character to
		/// the origin with identity rotation.
		/// </summary>
		private Vector3 backupPosition = Vector3.zero;
		private Quaternion backupRotation = Quaternion.identity;

		/// <summary>
		/// A model that is not a CharacterBaseModel leaves model null after the cast. The object
		/// name joins id, star and actorId, e.g. id 12, star 3, actor "a" gives "chr12_3_a".
		/// CreateComponent runs even when no model is given.
		/// </summary>
		public override void Init(ActorModel _model, ActorController _contoller)
		{
			base.Init(_model, _contoller);
			if (_model != null)
			{
				model = _model as CharacterBaseModel;
				name = "chr" + model.id + "_" + model.info.star + "_" + model.actorId;
			}

			CreateComponent();
		}

		public void SetParent(UnityEngine.Transform _paernt)
		{
			transform.SetParent(_paernt, false);
		}

		/// <summary>
		/// 移動時ダスト
		/// </summary>
		public void SetDust()
		{
			moveDust = Singleton<EffectManager>.Instance.Get("Additional/Effects/Battle/Common/Prefab/EF_Battle_0012");
			if (moveDust != null)
			{
				moveDust.transform.SetParent(Root);
				moveDust.transform.localPosition = Vector3.zero;

				moveDust.SetActive(false);
			}
		}

		/// <summary>
		/// Keeps the character's current height, so looking and moving stay on the horizontal
		/// plane.
		/// </summary>
		protected Vector3 CharacterVector3(float _x, float _y, float _z)
		{
			return new Vector3(_x, transform.position.y, _z);
		}

		protected Vector3 CharacterVector3(Vector3 _position)
		{
			return new Vector3(_position.x, transform.position.y, _position.z);
		}

		protected void CharacterLookAt(Vector3 _position)
		{
			transform.LookAt(CharacterVector3(_position));
		}

		/// <summary>
		/// 座標回転情報を記録
		/// </summary>
		public void BackupCharacterLocation()
		{
			backupPosition = transform.position;
			backupRotation = transform.rotation;
		}

		/// <summary>
		/// 座標回転情報を戻す
		/// </summary>
		public void RestoreCharacterLocation()
		{
			transform.position = backupPosition;
			transform.rotation = backupRotation;
		}

		private void CreateComponent()
		{
			int quality = PerformanceSetting.GetQuality();

			characterController = this.GetComponent<CharacterController>();
			animator = this.GetComponent<Animator>();
			characterFace = this.GetComponent<CharacterFace>();
			defineData = this.GetComponent<CharacterDefine>();

			// Sets both the live speed and the remembered speed, so a later EnableAnimation(true)
			// brings back 1.0.
			animator.speed = 1.0f;
			currentAnimSpeed = 1.0f;

			characterController.enabled = true;

			SetCharacterFace(CharacterConst.Face.NORMAL);

			// Weapons are equipped before the loop below collects their CharacterEffect
			// components.
			if (defineData.weaponPairs != null)
			{
				for (int i = 0; i < defineData.weaponPairs.Length; i++)
				{
					defineData.weaponPairs[i].EqipWeapon();
				}
			}

			// Requires at least one SkinnedMeshRenderer under the object; the first one found is
			// treated as the body.
			SkinnedMeshRenderer bodyRenderer = GetComponentInChildren<SkinnedMeshRenderer>();
			body = bodyRenderer.gameObject.GetComponent<CharacterEffect>();
			if (body == null)
			{
				body = bodyRenderer.gameObject.AddComponent<CharacterEffect>();
			}
			
			characterWeapons = new List<CharacterEffect>();

			if (defineData.weaponPairs != null)
			{
				foreach (var pair in defineData.weaponPairs)
				{
					if (pair == null || pair.weapon == null)
					{
						continue;
					}

					CharacterEffect weapon = pair.weapon.GetComponent<CharacterEffect>();
					if (weapon == null)
					{
						weapon = pair.weapon.AddComponent<CharacterEffect>();
					}

					characterWeapons.Add(weapon);
				}
			}

			// With false, fog rate 0 is applied to the body and every weapon.
			EnableFog(false);
			
			// Tries two rig child paths in turn, then falls back to the root transform.
			hips = transform.FindChild("Reference/Hip"); //RIGの表記統一がされていないので応急措置
			if (hips == null)
			{
				hips = transform.FindChild("Reference/Hips");
				if (hips == null)
				{
					hips = this.transform;
				}
			}
			// Baseline that UpdateAilmentEffect subtracts to follow how far the hips have moved
			// since setup.
			hipsStartPosition = hips.transform.localPosition;
			shadow = GameObject.Instantiate(Resources.Load<GameObject>("Characters/CharacterShadow")) as GameObject;
			shadow.transform.localPosition = Vector3.zero;
			UpdateShadow();
			// Shadow width follows the controller radius relative to 0.6, e.g. radius 0.3 gives
			// x/z scale 0.5 and radius 0.6 gives 1.
			float scale = characterController.radius / 0.6f;
			shadow.transform.localScale = new Vector3(scale, 1, scale);
			shadow.transform.SetParent(this.transform, false);

			// Besides activating the object, this registers the wait-state callback when a model
			// is present.
			SetActive(true);

			//Set white color
			body.DefualtColor();
			for (int i = 0; i < characterWeapons.Count; i++)
			{
				characterWeapons[i].DefualtColor();
			}

			gameObject.SetLayerRecursively(LayerMask.NameToLayer("FieldObject"));

			// Without a model, as with the debug placeholder, setup stops here: no move effect and
			// no life canvas.
			if (model == null)
			{
				return;
			}

			if (model.info.aviation == CharacterConst.Aviation.ODIN)
			{
				Transform effect = transform.Find("EF_Battle_3015");
				if (effect != null)
				{
					moveEffect = effect.gameObject;
				}
			}

			// Empty holder parented to the character; the life canvas is attached beneath it.
			GameObject canvas_obj = new GameObject("LifeCanvas");
			canvas_obj.transform.SetParent(this.transform, false);

			GameObject life_obj = GameObject.Instantiate(Resources.Load<GameObject>("Characters/LifeCanvas/LifeCanvas")) as GameObject;
			lifeCanvas = life_obj.GetComponent<LifeCanvas>();
			lifeCanvas.Init(model.id);
			lifeCanvas.SetHp(1.0f);
			lifeCanvas.SetParent(canvas_obj.transform);
			
			// Uses the controller height, or the head emitter's world height plus 0.4 when one
			// exists, e.g. head at y 1.5 gives 1.9. The holder's world position is set to x 0, z
			// 0.1 at that height.
			float lifeLocationY = characterController.height;
			if (defineData.headEmitter != null)
			{
				lifeLocationY = defineData.headEmitter.position.y + 0.4f;
			}
			canvas_obj.transform.position = new Vector3(0, lifeLocationY, 0.1f);
		}

		/// <summary>
		/// When activated with a model, hooks the Wait state's enter event. A defeated character
		/// replays "down"; any other state is forced to IDLE and StartAnimation runs. The hook is
		/// registered again on each activation.
		/// </summary>
		public void SetActive(bool _isActive)
		{
			gameObject.SetActive(_isActive);
			if (_isActive && model != null)
			{
				Animator anim = GetComponent<Animator>();
				var stateWait = anim.GetBehaviour<CharacterBaseStateWait>();
				if (stateWait != null)
				{
					stateWait.SetOnStateEnterWaitAction(() =>
					{
						if (model == null)
						{
							return;
						}
						if (model.currentState == CharacterConst.CharacterState.DEFEAT)
						{
							animator.Play("down");
						}
						else
						{
							model.currentState = CharacterConst.CharacterState.IDLE;
							StartAnimation();
						}
					});
				}
			}
		}

		/// <summary>
		/// Deactivates first, then clears model so Update and the guarded handlers stop. Colors go
		/// back to default and the canvas, shadow and effects are destroyed. The object itself is
		/// destroyed unless _isSpawn is true. body is used without a check, so CreateComponent must
		/// have run.
		/// </summary>
		public override void Dispose(bool _isSpawn)
		{
			gameObject.SetActive(false);

			base.Dispose(_isSpawn);

			model = null;

			//Set white color
			body.DefualtColor();
			for (int i = 0; i < characterWeapons.Count; i++)
			{
				characterWeapons[i].DefualtColor();
			}

			DestroyAdditionalGameObjects();

			if (_isSpawn == false && gameObject)
			{
				Destroy(gameObject);
			}
		}

		/// <summary>
		/// Movement stops with the animation: a paused animator (speed 0) or a model that disables
		/// animation skips both moving and the shadow/effect follow-up.
		/// </summary>
		private void Update()
		{
			if (model == null)
			{
				return;
			}
			if (model.IsEnableAnimation() == false)
			{
				return;
			}
			if (animator.speed == 0)
			{
				return;
			}

			if (model.IsMove())
			{
				BattleConst.CharacterMoveType type = UpdateMove();
				if (type == BattleConst.CharacterMoveType.STOP_ARRIVED ||
					type == BattleConst.CharacterMoveType.STOP_COLLISION)
				{
					// The state before going idle is kept in prevState.
					model.prevState = model.currentState;
					model.currentState = CharacterConst.CharacterState.IDLE;
					// The onMoveEnd trigger leaves the run loop; StartAnimation in IDLE then sets
					// the normal face and switches the dust off.
					animator.SetTrigger("onMoveEnd");
					StartAnimation();

					// Records whether the move ended by arrival or by collision.
					model.moveType = type;

					if (model.info.aviation == CharacterConst.Aviation.ODIN && moveEffect != null)
					{
						moveEffect.SetActive(false);
					}
				}
			}

			UpdateShadow();
			UpdateAilmentEffect();
		}

		private void SetCharacterFace(CharacterConst.Face _face)
		{
			if (characterFace == null)
			{
				return;
			}

			characterFace.SetFaceState(_face);
		}

		/// <summary>
		/// Passes the same state value to the body and every weapon; SetResumeColor undoes it the
		/// same way. NotifyDamage and NotifyHeal both call SetResumeColor(32).
		/// </summary>
		public override void SetPauseColor(int _state)
		{
			if (body == null)
			{
				return;
			}
			
			body.OnBlackOut(_state);

			for (int i = 0; i < characterWeapons.Count; i++)
			{
				characterWeapons[i].OnBlackOut(_state);
			}
		}

		public override void SetResumeColor(int _state)
		{
			if (body == null)
			{
				return;
			}

			body.OnBlackOutEnd(_state);

			for (int i = 0; i < characterWeapons.Count; i++)
			{
				characterWeapons[i].OnBlackOutEnd(_state);
			}
		}

		/// <summary>
		/// Only the body receives the callback, so it fires once per fade; the weapons fade over
		/// the same duration without one.
		/// </summary>
		public void OnFadeWhite(float _duration, Action _callback)
		{
			if (body == null)
			{
				return;
			}
			
			body.OnFadeWhite(_duration, _callback);

			for (int i = 0; i < characterWeapons.Count; i++)
			{
				characterWeapons[i].OnFadeWhite(_duration);
			}
		}

		public void OnFadeWhiteEnd()
		{
			if (body == null)
			{
				return;
			}

			body.OnFadeWhiteEnd();

			for (int i = 0; i < characterWeapons.Count; i++)
			{
				characterWeapons[i].OnFadeWhiteEnd();
			}
		}

		/// <summary>
		/// A defeated character keeps animating while paused, so its down motion plays out.
		/// </summary>
		public override void OnPause()
		{
			if (model != null && model.IsDefeat() == true)
			{
				//	ポーズで撃破キャラのアニメーションストップを解除
				return;
			}
			EnableAnimation(false);
		}

        /// <summary>
        /// Restores speed only if the model still allows animation, so an ailment that disables
        /// animation keeps the speed at 0 after a resume.
        /// </summary>
        public override void OnResume()
        {
            if (model == null)
            {
                return;
            }
            if (model.IsDefeat() == true)
            {
                return;
            }
            EnableAnimation(model.IsEnableAnimation());
        }

		/// <summary>
		/// Moves the camera further back when the mesh is too tall to fit the vertical view. With a
		/// 60° field of view (tan 30° ≈ 0.577), distance 4.5 and fill rate 0.8, the limit is
		/// 4.5·0.577·0.8+0.8 ≈ 2.88. A mesh top of 3.5 exceeds it, giving distance
		/// (3.5−0.8)/0.577/0.8 ≈ 5.85 and buf ≈ (5.85−4.5)·0.25 ≈ 0.34 extra height for non-flying
		/// characters.
		/// </summary>
		public void CameraMoveFrontCorrection(Camera _camera,CharacterConst.Aviation _aviation, float _distance = 4.5f,float _limitFillRate=0.8f, Vector3? _offset = null)
		{
			SkinnedMeshRenderer bodyRenderer = GetComponentInChildren<SkinnedMeshRenderer>();
			//キャラの角度の補正
			float buf = 0.0f;
			float temp = _distance;
			if (_distance * Mathf.Tan(_camera.fieldOfView * 0.5f * Mathf.Deg2Rad) * _limitFillRate + 0.8f < bodyRenderer.sharedMesh.bounds.max.y)
			{
				_distance = (bodyRenderer.sharedMesh.bounds.max.y - 0.8f) / Mathf.Tan(_camera.fieldOfView * 0.5f * Mathf.Deg2Rad) / _limitFillRate;
				buf = (_distance - temp) * 0.25f;
			}
			// The forward offset is rotated by the character's yaw only, placing the camera
			// _distance in front of where the character faces.
			Vector3 position = Quaternion.Euler(0f, transform.eulerAngles.y, 0f) * new Vector3(0, 0, _distance); //0.5か1.0くらいに0.5は添え字に使いたい
			position.x += transform.position.x;
			position.z += transform.position.z;
			if (_aviation == CharacterConst.Aviation.AVIATION)
			{
				position.y += bodyRenderer.bounds.center.y;
			}
			else
			{
				position.y += 0.8f + transform.position.y; //0.8くらいにしたら飛行以外がいい感じ;
				if (buf != 0)
				{
					position.y += buf;
				}
			}
			if (_offset.HasValue)
			{
				position += _offset.Value;
			}
			// The look target is the camera's own height directly above the character, so the
			// camera looks straight across with no tilt.
			_camera.transform.position = position;
			position.x = transform.position.x;
			position.z = transform.position.z;
			_camera.transform.LookAt(position);
		}

		/// <summary>
		/// Same placement as CameraMoveFrontCorrection without the height-fit adjustment.
		/// </summary>
		public void CameraMoveFront(Camera _camera, CharacterConst.Aviation _aviation, float _distance = 4.5f, Vector3? _offset = null)
		{
			Vector3 position = Quaternion.Euler(0f, transform.eulerAngles.y, 0f) * new Vector3(0, 0, _distance); //0.5か1.0くらいに0.5は添え字に使いたい
			position.x += transform.position.x;
			position.z += transform.position.z;

			if (_aviation == CharacterConst.Aviation.AVIATION)
			{
				SkinnedMeshRenderer bodyRenderer = GetComponentInChildren<SkinnedMeshRenderer>();
				position.y += bodyRenderer.bounds.center.y;
			}
			else
			{
				position.y += 0.8f + transform.position.y; //0.8くらいにしたら飛行以外がいい感じ
			}

			if (_offset.HasValue)
			{
				position += _offset.Value;
			}

			_camera.transform.position = position;
			position.x = transform.position.x;
			position.z = transform.position.z;
			_camera.transform.LookAt(position);
		}

		/// <summary>
		/// Maps model.currentState to an animator trigger or a direct Play and to a face. Only
		/// animator is checked for null, so model must be set.
		/// </summary>
		public virtual void StartAnimation()
		{
			if (animator == null)
			{
				return;
			}

			// Clears a leftover defeat flag whenever the state is not DEFEAT, letting a revived
			// character leave the down pose.
			if (model.currentState != CharacterConst.CharacterState.DEFEAT)
			{
				if (animator.GetBool("onDefeat"))
				{
					animator.SetBool("onDefeat", false);
				}
			}

			switch(model.currentState)
			{
				case CharacterConst.CharacterState.IDLE:
				case CharacterConst.CharacterState.CHARGE:
					SetCharacterFace(CharacterConst.Face.NORMAL);
					break;
				case CharacterConst.CharacterState.MOVE:
				case CharacterConst.CharacterState.WAVE:
					animator.SetTrigger("onMove");
					// Clears any onMoveEnd still queued from the previous move, so it does not end
					// the new run at once.
					animator.ResetTrigger("onMoveEnd");
					SetCharacterFace(CharacterConst.Face.NORMAL);
                    break;
				case CharacterConst.CharacterState.ATTACK:
                    animator.SetTrigger("onAttack");
                    SetCharacterFace(CharacterConst.Face.ANGLY);
                    break;
				case CharacterConst.CharacterState.DAMAGE:
					// Playing from normalized time 0 restarts the damage motion even when it is
					// already running.
					animator.Play("damage", 0, 0.0f);
					SetCharacterFace(CharacterConst.Face.SAD);
					break;
                case CharacterConst.CharacterState.DAMAGE_HEAVY:
                    animator.SetTrigger("onDamageHeavy");
                    SetCharacterFace(CharacterConst.Face.SAD);
                    break;
				case CharacterConst.CharacterState.DEFEAT:
					animator.Play("down");
					animator.SetBool("onDefeat", true);
					SetCharacterFace(CharacterConst.Face.SAD);
					// Half a second later, OnDefeatEnd destroys the ailment effects.
					Invoke("OnDefeatEnd", 0.5f);
					break;
				case CharacterConst.CharacterState.WIN:
					animator.SetTrigger("onWin");
					SetCharacterFace(CharacterConst.Face.GLAD);
					break;
				case CharacterConst.CharacterState.WIN_END:
					animator.SetTrigger("onWinEnd");
					SetCharacterFace(CharacterConst.Face.NORMAL);
					break;
				case CharacterConst.CharacterState.SKILL:
					animator.Play("skill");
					SetCharacterFace(CharacterConst.Face.ANGLY);
                    break;
				case CharacterConst.CharacterState.AUTO_01:
					animator.Play("auto1");
					SetCharacterFace(CharacterConst.Face.ANGLY);
                    break;
				case CharacterConst.CharacterState.AUTO_02:
					animator.Play("auto2");
					SetCharacterFace(CharacterConst.Face.ANGLY);
                    break;
				case CharacterConst.CharacterState.BURST:
					animator.Play("burst");
					SetCharacterFace(CharacterConst.Face.ANGLY);
                    break;

				default:
					break;
			}

			// Dust is shown only for ground characters outside debug mode. It turns on only when
			// it is off and the state is WAVE; any other call turns it off, including a repeat
			// WAVE call while it is already on.
			if (model.info.aviation == CharacterConst.Aviation.GROUND && moveDust != null
			    && model.isDebugMode() == false)
			{
				if(moveDust.activeSelf == false && model.currentState == CharacterConst.CharacterState.WAVE)
				{
					moveDust.SetActive(true);
				}
				else
				{
					moveDust.SetActive(false);
				}
			}
		}

		//	ホーム用待機
		public void SetHomeWait(bool _isHome)
		{
			// A blend value of 1 selects the home wait motion and 0 the battle wait.
			animator.SetFloat("waitBlend", _isHome ? 1 : 0);
		}

		/// <summary>
		/// Returns the thrown-attack effect path only when both the path and a nonzero id are set.
		/// With null, OnAttackHit posts the hit check directly instead of creating an arrow.
		/// </summary>
		public string GetAttackEffectPath()
		{
			if (defineData != null
				 && defineData.throwAttackEffect != null
				 && defineData.throwAttackEffectId != 0)
			{
				return defineData.throwAttackEffect;
			}
			return null;
		}

		/// <summary>
		/// Updates the overhead bar only if it is already active; the fill is current over max,
		/// e.g. 30 of 120 gives 0.25.
		/// </summary>
		private void DispLife(int _maxHp, int _currentHp)
		{
			if (lifeCanvas != null && lifeCanvas.IsActive())
			{
				lifeCanvas.SetHp((float)_currentHp/(float)_maxHp);
				lifeCanvas.LifeCanvasIn();
			}
		}

        public void HideLife()
        {
            if (lifeCanvas != null)
            {
                lifeCanvas.LifeCanvasOut();
            }
        }

		#region update system
		// 移動系
		public virtual BattleConst.CharacterMoveType UpdateMove()
		{
			// In debug builds this resets the gizmo target to the origin at the character's
			// height.
			if (Debug.isDebugBuild)
			{
				targetPos = CharacterVector3(Vector3.zero);
			}
			BattleConst.CharacterMoveType result = BattleConst.CharacterMoveType.NONE;
			AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
            // Moves only while the base layer is in the run loop, so during the transition into
            // running it returns NONE without moving. Without a controller asset the check is
            // skipped.
            if (animator.runtimeAnimatorController != null && Animator.StringToHash("Base Layer.Run.run_loop") != info.fullPathHash)
			{
				return result;
			}

			if (model.info.aviation == CharacterConst.Aviation.ODIN && moveEffect != null
				 && moveEffect.activeSelf == false)
			{
				moveEffect.SetActive(true);
			}

			//指定座標まで移動開始
			Vector3 direction = (destination - transform.position).normalized;
			float dist = (transform.position - destination).sqrMagnitude;

			if (direction.sqrMagnitude != 0.0f)
			{
				Vector3 lookRotatoin = Quaternion.LookRotation(direction).eulerAngles;
				// Pitch and roll are dropped so the character only turns about the vertical axis.
				lookRotatoin.x = 0;
				lookRotatoin.z = 0;
				transform.rotation = Quaternion.Euler(lookRotatoin);
			}

			// Within 0.3 units the character snaps its destination to where it stands and reports
			// arrival.
			if (dist < stoppingDistance * stoppingDistance)
			{
				destination = transform.position;
				result = BattleConst.CharacterMoveType.STOP_ARRIVED;
				return result;
			}

			if (result != BattleConst.CharacterMoveType.NONE)
			{
				velocity = Vector3.zero;
			}
			else
			{
				// Horizontal speed is walkSpeed units per second toward the destination.
				velocity = direction * walkSpeed;
			}
			velocity.y = 0;

			// Frame time is clamped to 0.05 s, so a long frame moves at most 4 × 0.05 = 0.2 units
			// horizontally.
			float deltaTime = Mathf.Min(Time.smoothDeltaTime, 0.05f);
			Vector3 temp = Vector3.zero;
			// Non-flying characters also get a one-unit downward push that the controller's
			// collision stops at the ground. With dt 0.02, velocity.y becomes −0.196 and the
			// move's y is about −0.004 − 1 = −1.004.
			if (!model.aviation)
			{
				velocity += Vector3.down * GRAVITY * deltaTime;
				temp = Vector3.down;
			}
			characterController.Move(velocity * deltaTime + temp);
			return result;
		}

		/// <summary>
		/// Counts only hits against FieldObject-layer characters that are not moving themselves.
		/// Contact time accumulates across frames.
		/// </summary>
		public void OnControllerColliderHit(ControllerColliderHit hit)
		{
			if (model == null)
			{
				return;
			}
			int layerMask =	LayerMask.NameToLayer("FieldObject");
			if (hit.gameObject.layer != layerMask)
			{
				return;
			}
			CharacterBaseView c = hit.gameObject.GetComponent<CharacterBaseView>();
			if (c == null
				 || c.model.IsMove())
			{
				return;
			}
			collisionTimer += Time.deltaTime;
			// Stops at once when this hit moved 0.07 or less, or after 0.5 s of accumulated
			// contact; the timer resets either way.
			if (hit.moveLength <= 0.07f || collisionTimer >= 0.5f)
			{
				collisionTimer = 0.0f;
				destination = transform.position;
				// The destination is snapped to the current position, the model is set idle, and
				// the stop is recorded as a collision.
				model.SetAnimationIdle();
				model.moveType = BattleConst.CharacterMoveType.STOP_COLLISION;
			}
		}
		#endregion
		#region UpdateSubの処理。表示デバック関連まとめるべきか悩む
		/// <summary>
		/// The shadow follows the hips horizontally but stays at the Root's height, so it stays on
		/// the ground while the body rises.
		/// </summary>
		void UpdateShadow()
		{
			if (shadow == null)
			{
				return;
			}
			Vector3 position = hips.transform.position;
			Transform t = shadow.transform;
			Vector3 sp = t.position;
			sp.x = position.x;
			sp.z = position.z;
			sp.y = Root.position.y;
			t.position = sp;
		}

		/// <summary>
		/// Only shield and barrier effects are repositioned. Their target is the body emitter plus
		/// how far the hips have moved locally since setup, e.g. hips 0.2 higher than at start puts
		/// the effect 0.2 above the body emitter.
		/// </summary>
		private void UpdateAilmentEffect()
		{
			if (ailmentsEffect == null || ailmentsEffect.Count <= 0)
			{
				return;
			}

			Vector3 position = hips.transform.localPosition - hipsStartPosition + BodyEmitter.transform.position;

			foreach (KeyValuePair<SkillConst.StatusAliment, GameObject> aiege in ailmentsEffect)
			{
				if (SkillConst.ShieldsGroup.Contains(aiege.Key) == false &&
					SkillConst.BarrieGroup.Contains(aiege.Key) == false)
				{
					continue;
				}
				if (aiege.Value == null)
				{
					continue;
				}
				aiege.Value.transform.position = position;
			}
		}

		/// <summary>
		/// Applies the layer to every stored effect object, not only shields and barriers.
		/// </summary>
		public void SetAilmentEffectLayer(int _layer)
		{
			if (ailmentsEffect == null || ailmentsEffect.Count <= 0)
			{
				return;
			}

			foreach (KeyValuePair<SkillConst.StatusAliment, GameObject> aiege in ailmentsEffect)
			{
				aiege.Value.SetLayerRecursively(_layer);
			}
		}
		#endregion
		//ステータス異常反映系、下の3つは独自エフェクトが発生する奴なので
		public void StatusAilmentSlow(bool _isEnable)
		{
			if (_isEnable)
			{
				animator.speed = 0.5f;
			}
			else
			{
				animator.speed = 1.0f;
			}
			currentAnimSpeed = animator.speed;
		}
		/// <summary>
		/// Doubles animation speed and stores it in the same way; turning it off sets 1.0.
		/// </summary>
		public void StatusAilmentHaste(bool _isEnable)
		{
			if (_isEnable)
			{
				animator.speed = 2.0f;
			}
			else
			{
				animator.speed = 1.0f;
			}
			currentAnimSpeed = animator.speed;
		}
		/// <summary>
		/// Switches the alternate shader on or off for the body and every weapon together.
		/// </summary>
		public void StatusAilmentPertification(bool _isEnable)
		{
			if (_isEnable)
			{
				body.SetShader(true);

				for (int i = 0; i < characterWeapons.Count; i++)
				{
					characterWeapons[i].SetShader(true);
				}
			}
			else
			{
				body.SetShader(false);

				for (int i = 0; i < characterWeapons.Count; i++)
				{
					characterWeapons[i].SetShader(false);
				}
			}
		}
		public void StatusAilmentFrozen(bool _isEnable)
		{
			if (_isEnable)
			{
				body.OnFrozen();

				for (int i = 0; i < characterWeapons.Count; i++)
				{
					characterWeapons[i].OnFrozen();
				}
			}
			else
			{
				body.OnFrozenEnd();

				for (int i = 0; i < characterWeapons.Count; i++)
				{
					characterWeapons[i].OnFrozenEnd();
				}
			}
		}
		/// <summary>
		/// While active, the body and weapon objects are hidden.
		/// </summary>
		public void StatusAilmentDarkness(bool _isEnable)
		{
			EnableModel(!_isEnable);
		}
	
		
		#region status ailment check

		/// <summary>
		/// Removes the icon from the life canvas, deactivates the effect and moves it under the
		/// character's parent, then drops the entry; removing a missing key does nothing. The three
		/// visual switches are undone afterwards. lifeCanvas must not be null.
		/// </summary>
		public void RemoveAilmentEffect(Ailment _ailment)
		{
			lifeCanvas.RemoveAilment(_ailment.id,_ailment.effectParamType);
			//例外を通さない様にifを噛ませた
			if (ailmentsEffect.ContainsKey(_ailment.id) && ailmentsEffect[_ailment.id] != null)
			{
				ailmentsEffect[_ailment.id].SetActive(false);
				ailmentsEffect[_ailment.id].transform.SetParent(transform.parent, false);
			}
			ailmentsEffect.Remove(_ailment.id);

			//ステータス異常系で下に書くと動かないタイプの物があるので、ここに記載
			if (_ailment.id == SkillConst.StatusAliment.PERTIFICATION)
			{
				StatusAilmentPertification(false);
			}
			if (_ailment.id == SkillConst.StatusAliment.DOT_DARKNESS)
			{
				StatusAilmentDarkness(false);
			}
			if (_ailment.id == SkillConst.StatusAliment.DOT_FROZEN)
			{
				StatusAilmentFrozen(false);
			}
		}

		/// <summary>
		/// An ailment already present is ignored before anything changes, so duplicates add no
		/// second icon.
		/// </summary>
		public void AddStatusAilmentEffect(Ailment _ailment)
		{
			if(ailmentsEffect.ContainsKey(_ailment.id))
			{
				return;
			}

			lifeCanvas.AddAilment(_ailment.id,_ailment.effectParamType);

			//プライオリティ処理(_ailmentの方が優先度が高い物がリストにあればreturn
			if (_ailment.priority != 0)
			{
				Ailment priorityCheck = model.ailments.Find(x => _ailment.priority > x.priority);
				if (priorityCheck != null)
				{
					if (ailmentsEffect.ContainsKey(_ailment.id))
					{
						if (ailmentsEffect[_ailment.id] != null)
						{
							ailmentsEffect[_ailment.id].SetActive(false);
						}
						ailmentsEffect.Remove(_ailment.id);
					}
					//	無効値優先度付けを行っている
					return;
				}
			}
			//普通の優先度無しの物
			if (SkillConst.statusAilmentParam.ContainsKey(_ailment.id) == true)
			{
				SkillConst.AilmentParam param = SkillConst.statusAilmentParam[_ailment.id];
				if (!string.IsNullOrEmpty(param.effectPath))
				{
					GameObject effect = ShowEffect(param.effectType, param.effectPath);
					if (effect != null)
					{
						ailmentsEffect.Add(_ailment.id, effect);
						//	色ブレ解決の為にレイヤー設定
						effect.gameObject.SetLayerRecursively(LayerMask.NameToLayer("FieldObject"));
					}
				}
			}
		
			// These visual switches run even when the ailment has no effect prefab.
			if (_ailment.id == SkillConst.StatusAliment.PERTIFICATION)
			{
				StatusAilmentPertification(true);
			}
			if (_ailment.id == SkillConst.StatusAliment.DOT_FROZEN)
			{
				StatusAilmentFrozen(true);
			}
			if (_ailment.id == SkillConst.StatusAliment.DOT_DARKNESS)
			{
				StatusAilmentDarkness(true);
			}
		}

		/// <summary>
		/// Null weapon entries are skipped; the body is expected to exist.
		/// </summary>
		public void EnableModel(bool _isEnable)
		{
			body.gameObject.SetActive(_isEnable);
			for (int i = 0; i < characterWeapons.Count; i++)
			{
				if (characterWeapons[i] == null)
				{
					continue;
				}
				characterWeapons[i].gameObject.SetActive(_isEnable);
			}
		}

		/// <summary>
		/// Enabling restores the remembered speed (0.5 under slow, 2.0 under haste); disabling sets
		/// 0, which also stops Update's movement.
		/// </summary>
		public void EnableAnimation(bool _isEnable)
		{
			if (_isEnable)
			{
				animator.speed = currentAnimSpeed;
			}
			else
			{
				animator.speed = 0;
			}
		}

		/// <summary>
		/// Turning fog off sends rate 0 to the body and weapons rather than a separate reset call.
		/// </summary>
		public void EnableFog(bool _isEnable, float _rate = 0)
		{
			if (body == null)
			{
				return;
			}
			
			if (_isEnable)
			{
				body.OnApplyFog(_rate);
				
				for (int i = 0; i < characterWeapons.Count; i++)
				{
					characterWeapons[i].OnApplyFog(_rate);
				}
			}
			else
			{
				body.OnApplyFog(0.0f);
				
				for (int i = 0; i < characterWeapons.Count; i++)
				{
					characterWeapons[i].OnApplyFog(0.0f);
				}
			}
		}

		/// <summary>
		/// Uses Unity object truth tests, so canvas or shadow objects that are already destroyed
		/// are skipped. The dictionary is cleared at the end so no stale entries remain.
		/// </summary>
		public void DestroyAdditionalGameObjects()
		{
			if (lifeCanvas)
			{
				lifeCanvas.Dispose();
				Destroy(lifeCanvas.gameObject);
				lifeCanvas = null;
			}

			if (shadow)
			{
				Destroy(shadow);
				shadow = null;
			}

			foreach (KeyValuePair<SkillConst.StatusAliment, GameObject> aiege in ailmentsEffect)
			{
				Destroy(aiege.Value);
				Destroy(aiege.Value);
			}
			ailmentsEffect.Clear();
		}
		#endregion

		#region showEffect & text

		public void SetShadowActive(bool _isActive)
		{
			if (shadow == null)
			{
				return;
			}
			shadow.SetActive(_isActive);
		}

		/// <summary>
		/// Returns false without a life canvas; otherwise returns the canvas's own result.
		/// </summary>
		public bool ShowSerifText(int _key, bool _isOnePlay = false)
		{
			if (lifeCanvas == null)
			{
				return false;
			}
			return lifeCanvas.ShowSerifText(_key,_isOnePlay);
		}

		public bool ShowSerifText(int _type, string _text)
		{
			if (lifeCanvas == null)
			{
				return false;
			}
			return lifeCanvas.ShowSerifText(_type, _text);
		}

		//	_isOnePlayを指定している場合は削除してはいけない。
		public void RemoveSerifText(int _key)
		{
			lifeCanvas.RemoveSerifText(_key);
		}

		public GameObject ShowEffect(CharacterConst.EffectType _type, string _effectPath, string _rootPath = null)
		{
			return ShowEffect(_type, _effectPath, Vector3.zero, _rootPath);
		}

		/// <summary>
		/// Returns null for a null path, a resource that does not exist, or a null from the effect
		/// manager. By default the effect is parented to this object at local _pos. ROOT, EMITTER
		/// and HIPS change the parent; BONE searches _rootPath under Root and falls back to Root.
		/// BODY, HEAD and FACE add the emitter's local offset while staying on this object, e.g.
		/// HEAD with head emitter local (0,1.6,0) and zero _pos gives local (0,1.6,0).
		/// </summary>
		public GameObject ShowEffect(CharacterConst.EffectType _type, string _effectPath, Vector3 _pos, string _rootPath = null)
		{
			if (_effectPath == null)
			{
				return null;
			}
			
			if (!ResourceManager.Instance.IsExist(_effectPath))
			{
				return null;
			}
			
			GameObject result = Singleton<EffectManager>.Instance.Get(_effectPath);
			if (result == null)
			{
				return result;
			}
			
			Transform target = gameObject.transform;
			switch (_type)
			{
				case CharacterConst.EffectType.ROOT:
					target = Root;
					break;
				case CharacterConst.EffectType.ROOT_ROTATION:
					// Parents to this object and copies its local rotation; the shared code after
					// the switch parents and positions it again with the same values.
					result.transform.SetParent(target, false);
					result.transform.localPosition = _pos;
					result.transform.localRotation = transform.localRotation;
					break;
				case CharacterConst.EffectType.EMITTER:
					target = Emitter;
					break;
				case CharacterConst.EffectType.HIPS:
					target = hips;
					break;
				case CharacterConst.EffectType.BONE:
					Transform root = Root.transform;
					Transform bone = root.FindChild(_rootPath);
					if (bone != null)
					{
						target = bone;
					}
					else
					{
						target = root;
					}
					break;
				case CharacterConst.EffectType.BODY:
					_pos += BodyEmitter.localPosition;
					break;
				case CharacterConst.EffectType.HEAD:
					_pos += defineData.headEmitter.transform.localPosition;
					break;
				case CharacterConst.EffectType.FACE:
					_pos += defineData.faceEmitter.transform.localPosition;
					break;
				// The *_HIPS cases compute a world position from the emitter plus _pos, then
				// parent to the hips while keeping that world position, so the effect follows hip
				// motion afterwards. They return early and skip the local placement below.
				case CharacterConst.EffectType.HEAD_HIPS:
					target = hips;
					_pos += defineData.headEmitter.transform.position;
					result.transform.position = _pos;
					result.transform.SetParent(target, true);
					return result;
				case CharacterConst.EffectType.FACE_HIPS:
					target = hips;
					_pos += defineData.faceEmitter.transform.position;
					result.transform.position = _pos;
					result.transform.SetParent(target, true);
					return result;
				case CharacterConst.EffectType.ROOT_HIPS:
					target = hips;
					_pos += Root.transform.position;
					result.transform.position = _pos;
					result.transform.SetParent(target, true);
					return result;
				case CharacterConst.EffectType.EMITTER_HIPS:
					target = hips;
					_pos += Emitter.transform.position;
					result.transform.position = _pos;
					result.transform.SetParent(target, true);
					return result;
				case CharacterConst.EffectType.BODY_HIPS:
					target = hips;
					if (defineData.bodyEmitter != null)
					{
						_pos += defineData.bodyEmitter.transform.position;
					}
					else
					{
						_pos += Emitter.transform.position;
					}
					result.transform.position = _pos;
					result.transform.SetParent(target, true);
					return result;
			}
			result.transform.SetParent(target, false);
			result.transform.localPosition = _pos;
			
			return result;
		}
		#endregion

		#region animation event
		/// <summary>
		/// Animation event. Without a thrown-attack path, or for a boss, it posts the hit check
		/// with the attack info. Otherwise it needs at least one target and posts an arrow creation
		/// with the actor id and the first target.
		/// </summary>
		public void OnAttackHit()
		{
			if (model == null)
			{
				return;
			}

			string attackEffectPath = GetAttackEffectPath();
			if (attackEffectPath == null || model.IsBoss())
			{
				Singleton<NotificationCenter>.Instance.PostNotification("GlobalNotifyAttackHitCheck", new object[] { model.atkInfo });
			}
			else
			{
				if (model.atkInfo.targets.Count <= 0)
				{
					return;
				}
				object[] owner = { model.actorId, model.atkInfo.targets[0] };
				Singleton<NotificationCenter>.Instance.PostNotification("GlobalNotifyArrowCreate", owner);
			}
		}
		/// <summary>
		/// Animation event; acts only if the state is still DAMAGE, setting IDLE and firing
		/// onWinEnd.
		/// </summary>
		public void OnDamageEnd()
		{
			if (model == null)
			{
				return;
			}

			if (model.currentState == CharacterConst.CharacterState.DAMAGE)
			{
				model.currentState = CharacterConst.CharacterState.IDLE;
				animator.SetTrigger("onWinEnd");
			}
		}

		//倒され始めフェード
		public void OnDownFade()
		{
			GameObject effect = Singleton<EffectManager>.Instance.Get("Additional/Effects/Battle/Common/Prefab/death_normal001");
			if (effect != null)
			{
				Vector3 position = hips.transform.position;
				effect.transform.position = new Vector3(position.x, transform.position.y, position.z);
				effect.tag = "Finish";
			}

			CharacterFadeOut();
		}

		//フェードアウト処理
		public void CharacterFadeOut()
		{
			Action callback = () =>
			{
				SetActive(false);
				isDefeatEnd = true;
			};

			body.OnFadeOut(0.5f, callback);

			for (int i = 0; i < characterWeapons.Count; i++)
			{
				characterWeapons[i].OnFadeOut(0.5f);
			}
		}

		//	倒されて倒されない状態
		public void OnDefeatEnd()
		{
			foreach (KeyValuePair<SkillConst.StatusAliment, GameObject> aiege in ailmentsEffect)
			{
				Destroy(aiege.Value);
			}
			ailmentsEffect.Clear();
		}

		// 復活演出終了時
		public void OnReviveEnd()
		{
			animator.SetBool("onDefeat", false);
			SetActive(true);
			Animator anim = GetComponent<Animator>();
			anim.Rebind();

			//Fade In
			for (int i = 0; i < characterWeapons.Count; i++)
			{
				characterWeapons[i].OnFadeIn(1.0f);
			}
		}
		#endregion

		#region notify

		// キャラタイプ通知
		public void NotifyPartyType(CharacterConst.PartyType type)
		{
			if(lifeCanvas == null)
			{
				return;
			}
			if (CharacterConst.IsPartyTypePlayer(type) == false)
			{
				lifeCanvas.SetType(LifeCanvas.Type.ENEMY);
				CharacterLookAt(Vector3.left);
			}
			else
			{
				lifeCanvas.SetType(LifeCanvas.Type.PLAYER);
				CharacterLookAt(Vector3.right);
			}
		}

		// 座標更新ノーティファイ
		public void NotifyUpdatePosition(Vector3 _position)
		{
			transform.position = CharacterVector3(_position);
		}

		// 向き変更ノーティファイ
		public void NotifyLookAt(Vector3 _position)
		{
			CharacterLookAt(_position);
		}

		// 休憩時向き変更ノーティファイ
		public void NotifySlerpLookAt(Vector3 _position)
		{
			_position.y = 0;
			Vector3 current = new Vector3(transform.position.x, 0, transform.position.z);
			transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(_position - current), 0.1f);
		}

		// 移動開始ノーティファイ
		public void NotifyStartMove(Vector3 _position)
		{
			Vector3 candidate = CharacterVector3(_position);
			if ((candidate - destination).sqrMagnitude <= 0.1f)
			{
				return;
			}
			destination = candidate;
			destination.y = transform.position.y; //	飛行キャラの場合は飛行した状態を維持する
			collisionTimer = 0.0f;
			model.SetAnimation(CharacterConst.CharacterState.MOVE);
			model.moveType = BattleConst.CharacterMoveType.NONE;
		}
		//	現在のモーションを再生しなおす
		public void NotifyStartAnimation()
		{
			StartAnimation();
		}

		// 待機モーション
		public void NotifyStartAnimationIdle()
		{
			animator.Play("wait_switch");
			StartAnimation();
		}

		//	Emitter位置にEffect表示
		public void NotifyShowEffectEmitter(string _effectPath)
		{
			ShowEffect(CharacterConst.EffectType.EMITTER, _effectPath);
		}

		//	Root位置にEffect表示
		public void NotifyShowEffectRoot(string _effectPath)
		{
			ShowEffect(CharacterConst.EffectType.ROOT, _effectPath);
		}

		//	ライフ更新
		public void NotifyChangeHp(int _max, int _current, int _result, bool _isInstantly)
		{
			//ハードコードDelete
			if (model.info.connectParameters != null)
			{
				return;
			}

			if (model.IsBoss() && model.info.connectParameters == null)
			{
				if (uiView == null)
				{
					GameObject uiRoot = GameObject.Find("UIRoot");
					if (uiRoot != null)
					{
						uiView = uiRoot.GetComponent<BattleUIView>();
					}
				}
				if (uiView != null && uiView.UpdateBossHP(_max, _result))
				{
					return;
				}
			}

			DispLife(_max, _result);
		}

		// 攻撃座標設定
		public void NotifyAttack(Vector3 _position)
		{
			CharacterLookAt(_position);
			targetPosition = _position;
			if (Debug.isDebugBuild)
			{
				targetPos = _position;
			}
		}

		// 攻撃対象へのアタックチェイン表示
		public void NotifyShowText(BattleConst.DamageTextType _textType, string _text)
		{
			Vector3 pos = Vector3.one;
			if (model.IsBoss())
			{
				//VSconnect時は特殊処理
				if (SceneManager.Instance.CurrentScene == SceneManager.SceneId.CONNECT_BATTLE)
				{
					pos = gameObject.transform.position + new Vector3(UnityEngine.Random.Range(-0.5f, 0.5f), UnityEngine.Random.Range(-0.5f, 0.5f), 0);
					pos.y += defineData.faceEmitter.transform.position.y;
				}
				else
				{
					pos = defineData.faceEmitter.transform.position + new Vector3(UnityEngine.Random.Range(-0.5f, 0.5f), UnityEngine.Random.Range(0, 0.5f), 0);
				}
			}
			else
			{
				pos = HeadEmitter.position + new Vector3(UnityEngine.Random.Range(-0.35f, 0.35f), UnityEngine.Random.Range(-0.2f, 0.15f), 0);
			}
			// The same six-item order (position, text, type, element, bonus, counter) is used by
			// all three senders in this class.
			object[] param = {
									pos,
									_text,
									_textType,
									BattleConst.Element.NONE,
									BattleConst.Bonus.NORMAL,
									BattleConst.COUNTER.NORMAL
								};
			Singleton<NotificationCenter>.Instance.PostNotification("GlobalNotifyShowDamageText", param);
		}

		// ダメージ
		public void NotifyDamage(string _effectPath, int _value, BattleConst.AttackType _attackType, bool _isCritical
		                        ,BattleConst.Element _element, BattleConst.Bonus _bonus, BattleConst.COUNTER _counter)
		{
			Vector3 offset = new Vector3(
				UnityEngine.Random.Range(-0.2f, 0.2f),
				0,
				UnityEngine.Random.Range(0.1f, stoppingDistance));

			SetResumeColor(32);
			body.OnDamage();

			for (int i = 0; i < characterWeapons.Count; i++)
			{
				characterWeapons[i].OnDamage();
			}

			Vector3 faceEmitter = defineData.faceEmitter.position;
			if (_effectPath != null && _effectPath.Length > 0)
			{
				GameObject effect_gameObj = Singleton<EffectManager>.Instance.Get(_effectPath);
				if (effect_gameObj != null)
				{
					effect_gameObj.gameObject.SetActive(true);
					effect_gameObj.transform.localScale = new Vector3(1f, 1f, 1f);
					effect_gameObj.transform.position = faceEmitter + offset;
					effect_gameObj.transform.rotation = Quaternion.Euler(0, transform.eulerAngles.y, 0);
				}
			}

			Vector3 pos = Vector3.one;
			if (model.IsBoss())
			{
				//VSconnect時は特殊処理
				if (SceneManager.Instance.CurrentScene == SceneManager.SceneId.CONNECT_BATTLE)
				{
					pos = gameObject.transform.position + new Vector3(UnityEngine.Random.Range(-0.5f, 0.5f), UnityEngine.Random.Range(-0.5f, 0.5f), 0);
					pos.y += defineData.faceEmitter.transform.position.y;
				}
				else
				{
					pos = defineData.faceEmitter.transform.position + new Vector3(UnityEngine.Random.Range(-0.5f, 0.5f), UnityEngine.Random.Range(0, 0.5f), 0);
				}
			}
			else
			{
				pos = HeadEmitter.position + new Vector3(UnityEngine.Random.Range(-0.35f, 0.35f), UnityEngine.Random.Range(-0.2f, 0.15f), 0);
			}

			// A one-character prefix is chosen by attack type and left empty for any other type;
			// the value follows, e.g. PHYSICAL with 150 gives "<150".
			string text_string = string.Empty;
			switch (_attackType)
			{
				case BattleConst.AttackType.PHYSICAL:
				case BattleConst.AttackType.MAGIC_PHYSICAL:
					text_string = "<";
					break;
				case BattleConst.AttackType.MAGIC:
				case BattleConst.AttackType.PHYSICAL_MAGIC:
					text_string = "=";
					break;
			}
			text_string += _value.ToString();

			// GlobalNotifyShowDamageText
			BattleConst.DamageTextType text_type = BattleConst.DamageTextType.NORMAL;

			object[] param = {
									 pos,
									 text_string,
									 text_type,
									 _element,
									 _bonus,
									 _counter
								 };
			Singleton<NotificationCenter>.Instance.PostNotification("GlobalNotifyShowDamageText", param);

			if (_isCritical)
			{
				SoundPlayer.Instance.PlaySE(SoundPlayer.SE.DAMAGE_CRITICAL, gameObject);
			}
			else
			{
				SoundPlayer.Instance.PlaySE(SoundPlayer.SE.DAMAGE, gameObject);
			}
		}

		// 回復
		public void NotifyHeal(HealInformation _healInfo)
		{
			SetResumeColor(32);

			Vector3 pos = Vector3.one;
			if (model.IsBoss())
			{
				//VSconnect時は特殊処理
				if (SceneManager.Instance.CurrentScene == SceneManager.SceneId.CONNECT_BATTLE)
				{
					pos = gameObject.transform.position + new Vector3(UnityEngine.Random.Range(-0.5f, 0.5f), UnityEngine.Random.Range(-0.5f, 0.5f), 0);
					pos.y += defineData.faceEmitter.transform.position.y;
				}
				else
				{
					pos = defineData.faceEmitter.transform.position + new Vector3(UnityEngine.Random.Range(-0.5f, 0.5f), UnityEngine.Random.Range(0, 0.5f), 0);
				}
			}
			else
			{
				pos = HeadEmitter.position + new Vector3(UnityEngine.Random.Range(-0.35f, 0.35f), UnityEngine.Random.Range(-0.2f, 0.15f), 0);
			}

			// GlobalNotifyShowDamageText
			object[] param = {
									pos,
									";" + _healInfo.value.ToString(),
									BattleConst.DamageTextType.HEAL,
			                        BattleConst.Element.NONE,
			                        BattleConst.Bonus.NORMAL,
			                        BattleConst.COUNTER.NORMAL
								};
			Singleton<NotificationCenter>.Instance.PostNotification("GlobalNotifyShowDamageText", param);

			SoundPlayer.Instance.PlaySE(SoundPlayer.SE.BATTLE_HEAL);
			ShowEffect(CharacterConst.EffectType.ROOT, "Additional/Effects/Battle/ActionSkill/Prefab/EF_Battle_3008");
		}

		// 撃破
		public void NotifyDefeat()
		{
			gameObject.SetLayerRecursively(LayerMask.NameToLayer("CI_Image"));

			// ライフキャンバス非表示
			if(lifeCanvas != null)
			{
				lifeCanvas.SetActive(false);
			}

			// ステータス異常中止
			StatusAilmentSlow(false);
			StatusAilmentHaste(false);
			StatusAilmentPertification(false);

			// 色設定
			EnableModel(true);

			// 撃破演出中はアニメーション動作
			EnableAnimation(true);

			SoundPlayer.Instance.PlaySE(SoundPlayer.SE.DEAD, gameObject);
		}

		// 撃破状態で開始
		public void NotifyInitDefeat()
		{
			gameObject.SetLayerRecursively(LayerMask.NameToLayer("CI_Image"));
			if (this.gameObject)
			{
				this.SetActive(false);
			}
			model.currentState = CharacterConst.CharacterState.DEFEAT;
		}

		// 復活
		public void NotifyRevive()
		{
			gameObject.SetLayerRecursively(LayerMask.NameToLayer("FieldObject"));
			SetCharacterFace(CharacterConst.Face.NORMAL);
			ShowEffect(CharacterConst.EffectType.ROOT, "Additional/Effects/Battle/ActionSkill/Prefab/EF_Battle_3008");

			OnReviveEnd();
		}

		// サイズ設定
		public void NotifyScale(float _scale)
		{
			transform.localScale = new Vector3(_scale, _scale, _scale);
		}

		// 能力増減
		public void NotifyAddStatusEffect(CharacterConst.Parameter _id, int _value, BattleConst.EffectParamsType _type)
		{
			lifeCanvas.AddStatusEffect(_id, _value, _type, model.IsBoss());

			// エフェクト
			string path = _value > 0 ? "Additional/Effects/Battle/AutoSkill/Prefab/EF_Battle_1052" : "Additional/Effects/Battle/AutoSkill/Prefab/EF_Battle_1053";
			string[] name = path.Split('/');
			Transform t = transform.Find(name[name.Length - 1]);
			if (t == null)
			{
				GameObject effect_gameObj = Singleton<EffectManager>.Instance.Get(path);
				if (effect_gameObj == null)
				{
					return;
				}

				t = effect_gameObj.transform;
			}

			t.gameObject.name = name[name.Length - 1];
			t.gameObject.SetActive(true);
			t.transform.SetParent(transform, false);
			t.transform.localPosition = new Vector3(0, 0, 0);

			body.OnBuffDebuff();

			for (int i = 0; i < characterWeapons.Count; i++)
			{
				characterWeapons[i].OnBuffDebuff();
			}
		}

		// 能力解除
		public void NotifyRemoveStatusEffect(CharacterConst.Parameter _id, int _value, BattleConst.EffectParamsType _type)
		{
			lifeCanvas.RemoveStatusEffect(_id, _value, _type);
		}

		// ステータス異常付与
		public void NotifyAddStatusAilment(Ailment _ailment)
		{
			if (model == null || model.IsDefeat() == true)
			{
				return;
			}

			AddStatusAilmentEffect(_ailment);
			EnableAnimation(model.IsEnableAnimation());
		}

		// ステータス異常解除
		public void NotifyRemoveStatusAilment(Ailment _ailment)
		{
			if (model == null || model.IsDefeat() == true)
			{
				return;
			}
			RemoveAilmentEffect(_ailment);
			EnableAnimation(model.IsEnableAnimation());
		}

		//	GetAilmentIcons
		public GameObject GetAilmentIcons()
		{
			if (lifeCanvas == null)
			{
				return null;
			}

			Transform child_trans = lifeCanvas.transform.Find("Ailment");
			if (child_trans == null)
			{
				return null;
			}

			return child_trans.gameObject;
		}

		// スキルポイント変化
		public void NotifyChangeSkillPoint(int _max, int _current){}

		// HP危険状態
		public void NotifyHPDanger(){}

		// HP正常状態
		public void NotifyHPNormal(){}

		// 敵撃破通知
		public void NotifyDefeatEnemy(){}

		// スキル実行可否
		public void NotifyEnableSkill(bool isEnable, bool isSkillGuageMax){}

		// スキルゲージ状態
		public void NotifyEnableSkillGuage(bool isEnable){}

		#endregion

		void OnDrawGizmosSelected()
		{
			if (model == null)
			{
				return;
			}
			if (model.isPreviewMode())
			{
				return;
			}
		}

		/// <summary>
		/// Editor line from one unit above the character to the stored target. Enemies use yellow
		/// and end 0.5 lower; players use white. Nothing is drawn while targetPos is the zero
		/// vector.
		/// </summary>
		void OnDrawGizmos()
		{
			if (model == null)
			{
				return;
			}
			if (model.isPreviewMode())
			{
				return;
			}
			if (targetPos.magnitude > 0.0f)
			{
				Vector3 from = new Vector3(
					transform.position.x,
					transform.position.y + 1.0f,
					transform.position.z);
				Vector3 to = new Vector3(
					targetPos.x,
					targetPos.y + 0.5f,
					targetPos.z);
				if (!CharacterConst.IsPartyTypePlayer(model.partyType))
				{
					Gizmos.color = Color.yellow;
					to.y -= 0.5f;
				}
				else
				{
					Gizmos.color = Color.white;
				}
				Gizmos.DrawLine(from, to);
			}
		}
		/// <summary>
		/// Sends the tap with this character's actorId to every home listener; model must be set.
		/// </summary>
		public void OnMouseDown()
		{
			notify.Notify<IHomeAnimationListener>(new SendNotify<IHomeAnimationListener>((_listener) =>
			{
				_listener.NotifyTapCharacter(model.actorId);
			}));
		}
	}
}
