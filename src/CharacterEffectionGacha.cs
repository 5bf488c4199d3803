/*
 * Plays the result sequence for a gacha draw. On the first run it walks the result list and caches
 * a 3D model for each distinct character entry (type 4), waits for each actor to be ready, and
 * hides it. It then runs the base pre-effect. After that it passes every result entry, in order,
 * to the UI's GachaEffectionUI, yielding each of that UI's steps. PreEffect and PostEffect move
 * the render camera by the same offset and back, so they must be called as a pair.
 */
using System.Collections;
using System.Collections.Generic;
using Saga.Characters;
using UnityEngine;
using SimpleJSON;

namespace Saga
{
	public class CharacterEffectionGacha : CharacterEffectionCore
	{
		/// <summary>
		/// Set only when PreLoad finishes. It makes later runs skip caching, and it gates the base
		/// call in PreEffect.
		/// </summary>
		private bool preLoaded = false;
		private JSONNode result;
		
		public bool isCached = false;
		
		public CharacterEffectionGacha(int _characterId, Camera _currentCamera, GameObject _uiPrefab, JSONNode _result ) : base(_characterId, _currentCamera, _uiPrefab)
		{
			this.result = _result;
		}
		
		/// <summary>
		/// Iterated by the caller as a coroutine. Each yielded value, from PreLoad or from the UI,
		/// is passed straight through.
		/// </summary>
		public override IEnumerable EffectionCroutine(CharacterEffection _effection, GameObject uiInstance)
		{
			if(!preLoaded)
			{
				foreach(var _ in PreLoad(_effection))
				{
					yield return _;
				}
				
				base.PreEffect(_effection,uiInstance);
			}

			var effectionUI = uiInstance.GetComponent<GachaEffectionUI>();

			foreach(JSONNode res in result.Childs)
			{
				foreach(var ienum in effectionUI.Effect(_effection,res))
				{
					yield return ienum;
				}
			}
		}
		
		public IEnumerable PreLoad(CharacterEffection _effection)
		{
			var cachedList = new List<int>();
			
			Actor act = null;
			foreach(JSONNode _res in result.Childs)
			{
				// only character get
				if(_res["type"].AsInt != 4)
					continue;
				
				// Clears the previous actor so the wait loop below blocks until this character's
				// callback assigns a new one.
				if(act != null)
				{
					_effection.SetActorActive(act,false);
					act = null;
				}

				int cid = _res["id"].AsInt;

				// test cached
				if(cachedList.Contains(cid) )
					continue;
				
				Character tempChara = GameManager.Instance.charactersHolder.Get(cid);
				Character chara = Character.CreateFor3DModel(tempChara.characterId, tempChara.initStar, tempChara.initStar);
				
				_effection.CacheCharacter(chara, (Actor _act)=>{ 
					act = _act;
				});
				cachedList.Add(cid);
				
				// Waits one frame at a time until CacheCharacter's callback has assigned the
				// actor.
				while(act == null){
					yield return null;
				}
				_effection.SetActorActive(act,false);
			}
			
			preLoaded = true;
		}
		
		public override void PreEffect(CharacterEffection _effection, GameObject uiInstance)
		{
			// raw pre effect
			if(preLoaded)
				base.PreEffect(_effection, uiInstance);
			
			// character ui moved
			_effection.effectionRenderCamera.transform.position += new Vector3(0.0f, 0.6f, -1.0f);
		}
		
		public override void PostEffect(CharacterEffection _effection, GameObject uiInstance)
		{
			// character ui return
			_effection.effectionRenderCamera.transform.position -= new Vector3(0.0f, 0.6f, -1.0f);
		}
	}
}
