/*
 * Plays a character evolution sequence as one coroutine. It caches the evolved character, shows a
 * model built one star lower, preloads two sound effects, points the model at the effect camera
 * and starts the base fade-in. It then bursts particles and a background effect, swaps in the
 * evolved model with a win animation, lights the stars and completion text on a front UI, and
 * waits for a tap or mouse release before destroying that UI. froutUiInstance is only created in
 * this class's PreEffect, so that override must have run before the coroutine reaches the star
 * step.
 */
using System;
using System.Collections;
using Saga;
using UnityEngine;
using UnityEngine.UI;

namespace Saga.Characters
{
	public class CharacterEffectionEvolution : CharacterEffectionCore
	{
		private GameObject evolutionParticle;
		private int currentCharacterId;
		private GameObject frontUiPrefab;
		private GameObject froutUiInstance;

		public CharacterEffectionEvolution (int _characterId, Camera _currentCamera, GameObject _uiPrefab, GameObject _frontUiPrefab, GameObject _evolutionParticle) : base (0, _currentCamera, _uiPrefab)
		{
			this.evolutionParticle = _evolutionParticle;
			this.currentCharacterId = _characterId;
			this.frontUiPrefab = _frontUiPrefab;
		}
		
		public override System.Collections.IEnumerable EffectionCroutine (global::Saga.Characters.CharacterEffection _effection, UnityEngine.GameObject _uiInstance)
		{
			// The holder returns the character's current data, which is already the evolved form;
			// the earlier form is rebuilt from it further down.
			var currentChara = GameManager.Instance.charactersHolder.Get(currentCharacterId);

			var isCached = false;
			// CacheCharacter reports completion only through its callback, so the loop below
			// yields one frame at a time until the flag flips.
			_effection.CacheCharacter(currentChara, (Saga.Actor _actor) =>
			{
				isCached = true;
			});
			
			while(!isCached)
			{
				yield return null;
			}

			// 立ち絵削除
			_effection.CharacterDispose(false);

			// 立ち絵生成
			var prevChara = Character.CreateFor3DModel(currentChara.characterId, currentChara.star - 1, currentChara.initStar);
			// CreateCharacter returns a completion check rather than blocking, so it is polled
			// once per frame.
			var isComplete = _effection.CreateCharacter(prevChara);
			while(!isComplete())
			{
				yield return null;
			}
			
			// SE読み込み
			yield return SoundPlayer.Instance.PreloadSceneResource (null, new System.Collections.Generic.List<SoundPlayer.SE> {
				SoundPlayer.SE.ULTIMATE_BURST_START,
				SoundPlayer.SE.GACHA_JINGLE03,
			});
			
			// モデル調整
			var mv = _effection.characterActor.controller as CharacterBaseController;
			
			// The model is turned toward the effect camera's world position before scaling and
			// framing it.
			var positon = _effection.effectionCamera.transform.position;
			mv.model.SetLookAt(positon.x, positon.y, positon.z);
			mv.model.SetScale(GameManager.Instance.master.CharacterOffsetMaster.Data.GetCharacterOffset(mv.model.id).EffectionModelScale);
			
			// カメラ移動
			mv.view.CameraMoveFront(_effection.effectionCamera, mv.model.info.aviation, 4.5f, new Vector3(0f, 0.2f, 0f));
			
			// 漆黒から舞い戻るように開始
			base.PreEffect(_effection, _uiInstance);

			// 画面表示
			yield return new WaitForSeconds(1.0f);
			
			// パーティクル生成
			var ps = this.evolutionParticle.GetComponent<ParticleSystem>();
			// The particle is placed under the character emitter on the ground plane, keeping the
			// emitter's x and z but forcing y to 0.
			this.evolutionParticle.transform.position = new Vector3(_effection.characterEmitter.position.x, 0.0f, _effection.characterEmitter.position.z);
			ps.Play();
			
			// Timing from the particle start: the burst sound plays at 0.5s, the pre-evolution
			// model is removed at 1.0s, and the evolved model appears 1.5s after that.
			yield return new WaitForSeconds(0.5f); 
			SoundPlayer.Instance.PlaySE(SoundPlayer.SE.ULTIMATE_BURST_START);

			// 演出再生
			yield return new WaitForSeconds(0.5f); 
				
			// 立ち絵削除
			_effection.CharacterDispose(false);

			// The background burst is looked up by child name under the UI instance, so renaming
			// that child in the prefab breaks this step.
			var backgroundBurst = _uiInstance.transform.Find("EvolutionBackgroundEffect");
			backgroundBurst.gameObject.SetActive(true);

			yield return new WaitForSeconds(1.5f);
			
			// 進化後の立ち絵生成
			_effection.CreateCharacter(currentChara);
			// The evolved model's creation is not polled here; a fixed 0.5s wait comes before the
			// win animation.
			yield return new WaitForSeconds(0.5f);
			
			_effection.CharacterAnimation (global::Saga.CharacterConst.CharacterState.WIN);

			// 星エフェクト表示
			var starsGrid = this.froutUiInstance.transform.Find("StarsGrid");

			// Five star slots are processed: slots below the character's star show the plain star,
			// the slot equal to it shows the added-star variant, and higher slots are hidden. For
			// star 3, slots 1 and 2 are plain, slot 3 is the added star, and 4 and 5 are hidden.
			for( int i = 0; i< 5; i++)
			{
				var starEffect = starsGrid.GetChild(i);

				var charaStar = currentChara.star;
				var star = ( i + 1 );

				// Every slot is activated first, and the else branch below hides it again when it
				// lies above the character's star.
				starEffect.gameObject.SetActive(true);

				if(star < charaStar)
				{
					starEffect.Find("chara_evolution_star").gameObject.SetActive(true);
				}
				else if(star == charaStar)
				{
					starEffect.Find("chara_evolution_star_add").gameObject.SetActive(true);
				}
				else
				{
					starEffect.gameObject.SetActive(false);
				}
			}

			yield return new WaitForSeconds(0.5f);
			
			// 進化完了表示
			var evolutionEffect = this.froutUiInstance.transform.Find("chara_evolution_txt");
			evolutionEffect.gameObject.SetActive(true);

			SoundPlayer.Instance.PlaySE(SoundPlayer.SE.GACHA_JINGLE03);

			yield return new WaitForSeconds(1.5f);
			
			// タップ待つ
			while(true)
			{
				// タッチ or ボタン押下で終了
				if (0 < UnityEngine.Input.touchCount) {
					var touch = UnityEngine.Input.GetTouch(0);
					if (touch.phase == TouchPhase.Ended) {
						break;
					}
				}
				else if (UnityEngine.Input.GetMouseButtonUp(0)) {
					break;
				}

				yield return null;
			}
			
			// Removes the front UI that PreEffect created under the front canvas.
			UnityEngine.GameObject.Destroy(this.froutUiInstance);	
		}

		public override void PreEffect (global::Saga.Characters.CharacterEffection _effection,UnityEngine.GameObject uiInstance)
		{
			// モデルカメラを非アクティブ
			_effection.effectionRenderCamera.gameObject.SetActive(false);

			// Passing false to SetParent keeps the prefab's local layout instead of preserving its
			// world position under the canvas.
			this.froutUiInstance = UnityEngine.Object.Instantiate(this.frontUiPrefab);
			this.froutUiInstance.transform.SetParent(_effection.frontCanvas.transform, false);
		}
	}
}
