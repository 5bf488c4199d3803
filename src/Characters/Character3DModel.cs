/*
 * Shows the selected character as a 3D actor seen through a dedicated render camera, with a
 * rotating, pulsing ring under it. OnSelect starts a coroutine that disposes the current actor,
 * shows a loading overlay and waits for CreateCharacter, which loads the model bundle, builds the
 * actor, records in disposeAct how to unload the bundle and schedules MoveCamera a tenth of a
 * second later. MoveCamera frames the actor and plays the skill pose. Later animations and voices
 * from OnRefresh and RandomCharacterAnimation go through CharacterAnimation, which keeps one
 * animation coroutine running at a time.
 */
using UnityEngine.EventSystems;
using UnityEngine;
using System.Collections;

namespace Saga.Characters
{
	/// <summary>
	/// モデル(3D)のクラス
	/// </summary>
	public class Character3DModel : MonoBehaviour,
		IEventSystemHandler,
		CharactersUIViewModel.ISelectListener,
		CharactersUIViewModel.IRefreshListener
	{

		[SerializeField]
		private RenderCamera renderCamera; // サウンドキャラ用のカメラ

		private int characterId = 0; // キャラID
		private int characterStar = 0; // キャラの星数

		private Actor characterActor;

		[SerializeField]
		private Transform magicSquare;
		/// <summary>
		/// Extra scale for the ring; OnSelect sets it to 0.5 and Update spends it by 0.1 per frame.
		/// </summary>
		private float scaleVelocity;

		/// <summary>
		/// Unloads the bundle of the current actor; CharacterDispose runs it before disposing the
		/// actor.
		/// </summary>
		private System.Action disposeAct;

		private void Update() {
			if (magicSquare == null) { return; }

			magicSquare.Rotate(0, 0.1f, 0);
			// Example: 0.5 gives 0.3 × 1.5 = 0.45, then 0.42, 0.39, 0.36 and 0.33 on the next
			// frames, after which the pulse stops near the base size.
			if (scaleVelocity > 0) {
				magicSquare.localScale = Vector3.one * 0.3f * (1+scaleVelocity);
				scaleVelocity -= 0.1f;
			}
		}

		/// <summary>
		/// 選択中の変更を受け取るリスナー
		/// </summary>
		public void OnSelect(int _characterId)
		{
			if (this.characterId != _characterId) {
				this.characterId = _characterId;
				UpdateCharacterModel();
				scaleVelocity = 0.5f;
			}
		}

		/// <summary>
		/// キャラ情報をこのViewに反映する
		/// </summary>
		private void UpdateCharacterModel()
		{
			StartCoroutine(UpdateCharacterModelCroutine());
		}

		private IEnumerator UpdateCharacterModelCroutine() {
			CharacterDispose();

			// Disposal comes before the id check, so selecting id 0 just clears the model.
			if (characterId == 0) { yield break; }
			Character c = GameManager.Instance.charactersHolder.Get(characterId);
			if (c == null) { yield break; }
			// The overlay stays up until CreateCharacter reports back; it reports even for a stale
			// selection, so the loop below ends either way.
			LoadingManager.Instance.ShowLoading(1);

			var isLoaded = false;
			this.CreateCharacter(c, () => { isLoaded = true; });
			while (!isLoaded) { yield return null; }
			LoadingManager.Instance.HideLoading();
		}

		private void CharacterDispose() {
			if (this.characterActor != null) {
				disposeAct();
				disposeAct = null;
				this.characterActor.Dispose();
				this.characterActor = null;
			}
		}

		private void UnloadCharacteResources(System.Collections.Generic.Dictionary<string, AssetType> _pathes) {
			foreach (var path in _pathes.Keys) {
				Singleton<ResourceManager>.Instance.Unload(path);
			}
		}

		private void CreateCharacter(Character _character, System.Action _callback = null) {

			var paths = new System.Collections.Generic.Dictionary<string, AssetType>();
			paths.Add(Character.GetModelPrefabPath(_character), AssetType.COMMON);
			Singleton<ResourceManager>.Instance.GetAssetBundle(paths, false, _pathes => {
				// The selection changed while the bundle loaded; the callback still runs so a
				// waiting coroutine can finish, but no actor is built.
				if (this.characterId != _character.characterId) {
					if(_callback != null) { _callback(); }
					return;
				}

				// Another load may have built an actor meanwhile; it is released before this one
				// takes its place.
				if (this.characterActor != null) {
					CharacterDispose();
				}

				var act = Actor.CreateCharacterBase(null, _character, false);

				disposeAct += () => {
					UnloadCharacteResources(paths);
				};

				renderCamera.Init(act.view.gameObject);

				var c = (act.controller as CharacterBaseController);
				c.model.SetPosition(0, 0, 0);
				c.view.SetShadowActive(false);
				c.view.GetCharacterController.enabled = false;
				var vv = GameObject.Find("CharacterRenderCamera");
				// The render camera is parked at x 1000 until MoveCamera, invoked by name 0.1
				// seconds later, moves it in front of the actor.
				vv.transform.position = new Vector3(1000,0,0);
				Invoke("MoveCamera", 0.1f);

				this.characterActor = act;

				var model = this.characterActor.model as CharacterBaseModel;
				var viewRefer = (this.characterActor.view as CharacterBaseView);
				var haveToStateHomeLoop = (viewRefer).gameObject.GetComponent<Animator>();
				var stateHomeLoop = haveToStateHomeLoop.GetBehaviour<CharacterBaseStateHomeLoop>();

				if (stateHomeLoop != null) {
					stateHomeLoop.SetOnStateEnterAction(() => {
						//ボイス再生（キャラ）-------------------
						int num = UnityEngine.Random.Range(0, 3);
						// Integer Random.Range excludes the upper bound, so num is 0, 1 or 2 and
						// the voice plays on one entry in three; the last argument is true for
						// characters of five stars or more.
						if (num <= 0) { //33.33%
							SoundPlayer.Instance.PlayCharacterVoice(model.info.characterId, CharacterConst.VoiceType.CHARA, model.info.star>=5);
						}
						//------------------------------
					});
				}

				// コールバック通知
				if(_callback != null) { _callback(); }
			});
		}

		public void MoveCamera(){
			if (this.characterActor == null) { return; }

			var c = (this.characterActor.controller as CharacterBaseController);
			GameObject ccc = GameObject.Find("CharacterRenderCamera");
			if(c.model.info.Has )
				c.view.SetResumeColor(2);
			else
				c.view.SetPauseColor(2);
			ccc.SetActive(true);

			var cccPos = ccc.transform.position;
			//モデルが焦点を向く向き
			c.model.SetLookAt(cccPos.x, cccPos.y, cccPos.z);
			// モデルのスケールを変更してみる
			c.model.SetScale(GameManager.Instance.master.CharacterOffsetMaster.Data.GetCharacterOffset(c.model.id).CharactersModelScale);
			c.view.CameraMoveFront(ccc.GetComponent<Camera>(), c.model.info.aviation, 7.5f);
			// Plays the skill pose after half a second and, with homeWait, returns the view to its
			// home wait half a second after that.
			CharacterAnimation(CharacterConst.CharacterState.SKILL, 0.5f, true);
		}

		public void CharacterAnimation(CharacterConst.CharacterState _charaState, float _delay = 0f, bool _homeWait = false) {
			// Stopping every coroutine on this component cancels any delayed animation still
			// pending, so the newest request wins.
			StopAllCoroutines();
			StartCoroutine(this.CharaAnimCroutine(_charaState, _delay, _homeWait));
		}

		private IEnumerator CharaAnimCroutine(CharacterConst.CharacterState _charaState, float _delay, bool _homeWait) {
			if (0 < _delay) {
				yield return new WaitForSeconds(_delay);
			}
			if (this.characterActor == null) {
				yield break;
			}
			var controller = (this.characterActor.controller as CharacterBaseController);
			controller.model.SetAnimation(_charaState);

			switch (_charaState) {
			case CharacterConst.CharacterState.AUTO_01:
				SoundPlayer.Instance.PlayCharacterVoice(controller.model.info.characterId, CharacterConst.VoiceType.ATTACK, false);
				break;
			case CharacterConst.CharacterState.AUTO_02:
				SoundPlayer.Instance.PlayCharacterVoice(controller.model.info.characterId, CharacterConst.VoiceType.ATTACK, false);
				break;
			case CharacterConst.CharacterState.SKILL:
				SoundPlayer.Instance.PlayCharacterVoice(controller.model.info.characterId, CharacterConst.VoiceType.ACTION_SKILL, false);
				break;
			case CharacterConst.CharacterState.WIN:
				// WIN chains WIN_END three seconds later through a new CharacterAnimation call.
				CharacterAnimation(CharacterConst.CharacterState.WIN_END, 3.0f, false);
				SoundPlayer.Instance.PlayCharacterVoice(controller.model.info.characterId, CharacterConst.VoiceType.WIN, false);
				break;
			default:
				break;
			}

			if (_homeWait) {
				yield return new WaitForSeconds(0.5f);
				// The actor may have been disposed during the wait, so the controller and view are
				// checked again.
				if (controller != null && controller.view != null) {
					controller.view.SetHomeWait(true);
				}
			}
		}

		public void RandomCharacterAnimation() {
			if (this.characterActor == null) { return; }
			var animations = new [] {
				CharacterConst.CharacterState.AUTO_01,
				CharacterConst.CharacterState.AUTO_02,
				CharacterConst.CharacterState.WIN,
				CharacterConst.CharacterState.SKILL
			};

			// Integer Random.Range excludes Length, so each of the four states is equally likely.
			CharacterAnimation(animations[UnityEngine.Random.Range(0, animations.Length)]);
		}

		/// <summary>
		/// 上部UIを更新するリスナー
		/// </summary>
		public void OnRefresh(int _characterId, CharactersUIViewModel.RefreshOption _option) {
			// Orb equipping and grade-up play WIN, with grade-up playing the evolution voice
			// first; enhancement plays AUTO_01; any other option does nothing.
			switch (_option) {
			case CharactersUIViewModel.RefreshOption.EQUIPPED_ORB:
				CharacterAnimation(CharacterConst.CharacterState.WIN);
				break;
			case CharactersUIViewModel.RefreshOption.GRADE_UP:
				SoundPlayer.Instance.PlayCharacterVoice(_characterId, CharacterConst.VoiceType.EVOLUSION, false);
				CharacterAnimation(CharacterConst.CharacterState.WIN);
				break;
			case CharactersUIViewModel.RefreshOption.ENHANCED:
				CharacterAnimation(CharacterConst.CharacterState.AUTO_01);
				break;
			case CharactersUIViewModel.RefreshOption.EVOLUTION:
				// The old actor is disposed, and CreateCharacter builds the evolved model
				// in its place.
				CharacterDispose();
				// The voice plays from the load callback, so it comes only after the new model is
				// ready or the selection has moved on.
				CreateCharacter(GameManager.Instance.charactersHolder.Get(_characterId), () => {
					SoundPlayer.Instance.PlayCharacterVoice(_characterId, CharacterConst.VoiceType.EVOLUSION, false);
				});
				break;
			default:
				break;
			}
		}
	}
}
