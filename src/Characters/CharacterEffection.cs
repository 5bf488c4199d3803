/*
 * Plays a character effect sequence on a separate stage with its own cameras and canvas. Play
 * stores the id and fade flag and starts PlayCroutine, which fades out if asked, polls the
 * completion check from CreateCharacter, instantiates the effect's UI and swaps cameras. It then
 * runs the CharacterEffectionCore's PreEffect, each step it yields, and PostEffect, and afterwards
 * fades, restores the cameras, disposes every cached actor, destroys the UI, calls back and fades
 * in. Actors are cached by model prefab path, so CreateCharacter can reuse one that CacheCharacter
 * built instead of loading again.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

namespace Saga.Characters
{
	public class CharacterEffection : MonoBehaviour {
		public int characterId { get; protected set; }
		[SerializeField]
		public Camera effectionCamera;
		[SerializeField]
		public Camera effectionRenderCamera;
		[SerializeField]
		public Transform characterEmitter;
		[SerializeField]
		public Transform characterScaffold;
		[SerializeField]
		public Canvas canvas;
		[SerializeField]
		public Canvas frontCanvas;
		[SerializeField]
		public Image backGround;
		public bool isFade { get; protected set; }
        
		/// <summary>
		/// Actors keyed by model prefab path; hiding keeps them here for reuse, and only
		/// CharacterDispose(true) disposes them.
		/// </summary>
		private Dictionary<string, Actor> actorCache = new Dictionary<string, Actor>();

		public Actor characterActor { get; protected set; }

		public void Start() {
			string bgPath = "Additional/Gacha/Textures/bg_gacha";
			// The background is loaded only when the Image exists, has no sprite yet and the
			// bundle path exists; it turns white once the sprite is set.
			if (backGround != null && backGround.sprite == null && Singleton<ResourceManager>.Instance.IsExist(bgPath)) {
				Singleton<ResourceManager>.Instance.GetAssetBundle(bgPath, AssetType.SPRITE, true, (ab) => {
					this.backGround.sprite = Singleton<ResourceManager>.Instance.Fetch<Sprite>(bgPath);
					this.backGround.color = Color.white;
				});
			}
		}

		public void Play(CharacterEffectionCore _effection, bool _isFade, System.Action _callback = null) {
			this.characterId = _effection.characterId;
			// Set before the coroutine starts because PreEffect in CharacterEffectionCore reads
			// isFade.
			this.isFade = _isFade;

			this.effectionRenderCamera.gameObject.SetActive(true);

			StartCoroutine(this.PlayCroutine(_effection, _callback));
		}

		private IEnumerator PlayCroutine(CharacterEffectionCore _effection, System.Action _callback) {
			// Without a fade the cameras switch at once; with a fade the switch waits until the
			// screen is faded out and the actor and UI are ready.
			if (this.isFade == false) {
				this.EnableChangeCamera(_effection.currentCamera, false);
				this.effectionRenderCamera.gameObject.SetActive(true);
			}

			// エフェクション呼び出し
			if(this.isFade) {
				LoadingManager.Instance.FadeOut(0.2f, true );
				yield return new WaitForSeconds(0.2f);
			}

			// Id 0 plays the effect with no character.
			if (this.characterId != 0) {
				System.Func<bool> isCompleteFunc = this.CreateCharacter(GameManager.Instance.charactersHolder.Get(_effection.characterId));
				while (isCompleteFunc() == false) {
					yield return null;
				}
			}

			var ui = (GameObject)null;
			if (_effection.uiPrefab != null) {
				ui = GameObject.Instantiate(_effection.uiPrefab) as GameObject;
				ui.transform.SetParent(this.canvas.transform, false);
			}
				
			if(this.isFade) {
				this.EnableChangeCamera(_effection.currentCamera, false);
				this.effectionRenderCamera.gameObject.SetActive(true);
			}

			// プリエフェクトを行います
			_effection.PreEffect(this, ui);

			// エフェクションの再生
			foreach (var ienum in _effection.EffectionCroutine(this, ui)) {
				yield return ienum;
			}

			_effection.PostEffect(this, ui);

			LoadingManager.Instance.FadeOut(0.2f, true );
			yield return new WaitForSeconds(0.2f);

			this.effectionRenderCamera.gameObject.SetActive(false);
			this.EnableChangeCamera(_effection.currentCamera, true);

			// Clearing the cache disposes every actor built during the effect, reused ones
			// included.
			this.CharacterDispose(true);

			if (ui != null) {
				GameObject.Destroy(ui);
			}

			// コールバック通知
			if(_callback != null) { _callback(); }

			// UIの再描画
			LoadingManager.Instance.FadeIn(0.2f);
		}
		// createcharacter の完了を外部から確認するための関数
		public Func<bool> CreateCharacter(Character _chara) {
			// Captured by the returned function; the load callback sets it once the actor is
			// placed.
			var isComplete = false;
			this.characterId = _chara.characterId;
			var modelPath = Character.GetModelPrefabPath(_chara);
			// On a cache hit the current actor is hidden and the cached one is shown and placed at
			// once; completion then means its model has reached IDLE.
			if (this.actorCache.ContainsKey(modelPath)) {
				var actor = this.actorCache[modelPath];
				this.CharacterDispose(false);
				SetActorActive(actor, true);
				SetCharacterActor(actor);
				var model = (actor.model as CharacterBaseModel);
				return () => {
					return model.currentState == CharacterConst.CharacterState.IDLE;
				};
			}

			this.CacheCharacter(_chara, (_act) => {
				var model = (_act.model as CharacterBaseModel);
				// A later call changed characterId before this load finished, so this actor stays
				// in the cache without being placed.
				if (this.characterId != model.info.characterId) {
					return;
				}

				this.CharacterDispose(false);
				SetCharacterActor(_act);
				SetActorActive(_act, true);
				isComplete = true;
			});
			return () => {
				return isComplete;
			};
		}


		public void CacheCharacter(Character _chara, System.Action<Actor> _callback) {
			var modelPath = Character.GetModelPrefabPath(_chara);
			if (this.actorCache.ContainsKey(modelPath)) {
				// Already cached: returns without calling back.
				return;
			}

			// In debug builds a model with no bundle is built directly, and the callback runs
			// before this method returns.
			if (Debug.isDebugBuild && !Singleton<ResourceManager>.Instance.IsExist(modelPath)) {
				var actor = Actor.CreateCharacterBase(null, _chara, false);
                    
				this.actorCache.Add(modelPath, actor);
				if (_callback != null) {
					_callback(actor);
				}
				var v = (actor.view as CharacterBaseView);
				v.GetCharacterController.enabled = false;
				return;
			}

			Singleton<ResourceManager>.Instance.GetAssetBundle(modelPath, AssetType.COMMON, false, _ => {
				Actor act;
				// Two calls for the same path can both miss the cache before either bundle
				// arrives; this check keeps the second from calling Dictionary.Add with a
				// duplicate key, which throws, and both callbacks get the same actor.
				if (!this.actorCache.TryGetValue(modelPath, out act)) {
					act = Actor.CreateCharacterBase(null, _chara, false);
					this.actorCache.Add(modelPath, act);
					var v = (act.view as CharacterBaseView);
					v.GetCharacterController.enabled = false;
				}
				if (_callback != null) {
					_callback(act);
				}
			});
		}
		private void SetCharacterActor(Actor _act) {
			var c = (_act.controller as CharacterBaseController);

			c.model.SetPosition(this.characterEmitter.position.x, this.characterEmitter.position.y, this.characterEmitter.position.z);
			c.model.SetLookAt(this.effectionRenderCamera.transform.position.x, this.effectionRenderCamera.transform.position.y, this.effectionRenderCamera.transform.position.z);
			var v = (_act.view as CharacterBaseView);
			v.OnFadeWhiteEnd();

			this.characterActor = _act;
		}

		public void SetActorActive(Actor _act, bool _isActive) {
			var v = (_act.view as CharacterBaseView);
			if (v != null) {
				v.SetActive(_isActive);
			}
		}

		public void SetActorActives(bool _isActive) {
			foreach (var act in this.actorCache.Values) {
				this.SetActorActive(act, _isActive);
			}
		}

		public void CharacterDispose(bool _clearCache) {
			if (_clearCache) {
				foreach (var act in this.actorCache.Values) {
					act.Dispose();
				}
				this.actorCache.Clear();
			} else {
				// With no current actor every cached actor is hidden; otherwise only the current
				// one.
				if (this.characterActor == null) {
					this.SetActorActives(false);
				} else {
					SetActorActive(this.characterActor, false);
				}
			}
			this.characterActor = null;
		}

		public void CharacterAnimation(CharacterConst.CharacterState _animation) {
			if (this.characterActor == null) { return; }
			var model = (this.characterActor.model as CharacterBaseModel);
			model.SetAnimation(_animation);
		}
		private void EnableChangeCamera(Camera _camera, bool _isEnable) {
			// 物撮用カメラの表示切り替え
			_camera.enabled = _isEnable;
			// Enabling the caller's camera turns the effect camera's object off, and disabling it
			// turns that object on.
			this.effectionCamera.gameObject.SetActive(!_isEnable);
		}
	}

	public abstract class CharacterEffectionCore {
		public int characterId { get; private set; }
		public GameObject uiPrefab { get; private set; }
		public Camera currentCamera { get; private set; }

		public CharacterEffectionCore(int _characterId, Camera _currentCamera, GameObject _uiPrefab) {
			this.Initialize(_characterId, _currentCamera, _uiPrefab);
		}

		protected void Initialize(int _characterId, Camera _currentCamera, GameObject _uiPrefab) {
			this.characterId = _characterId;
			this.currentCamera = _currentCamera;
			this.uiPrefab = _uiPrefab;
		}
		public virtual void PreEffect(CharacterEffection _effection, GameObject uiInstance) {
			// Fades back in after the fade-out PlayCroutine did before loading; without a fade
			// nothing happens.
			if (_effection.isFade) {
				LoadingManager.Instance.FadeIn(0.2f);
			}
		}

		public virtual void PostEffect(CharacterEffection _effection, GameObject uiInstance) {
		}

		// A: UIを持つエフェクションが参加したいとき:
		//  エフェクション本体が終わったら終わるように処理
		public abstract IEnumerable EffectionCroutine(CharacterEffection _effection, GameObject uiInstance);
	}
}
