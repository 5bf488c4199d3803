/*
 * Holds a character's weapon objects and the transforms used as effect anchor points.
 * throwAttackEffect turns the throw-attack effect id into a resource path.
 */
using UnityEngine;
using System;

namespace Saga
{
	[Serializable]
	public class WeaponPair
	{
		[SerializeField]
		public GameObject weapon;
		
		public void EqipWeapon()
		{
			
		}
	}
	
	public class CharacterDefine : MonoBehaviour
	{
		public WeaponPair[] weaponPairs;
		
		public Transform emitter;
		public Transform headEmitter;
		public Transform faceEmitter;
		public Transform bodyEmitter;
		public Transform root;
		
		public EffectConst.THROW_ATTACK throwAttackEffectId;
		
		public string throwAttackEffect {
			// The id is zero-padded to four digits, so id 12 produces a path ending in
			// EF_Battle_0012.
			get { return string.Format("Additional/Effects/Battle/Common/Prefab/EF_Battle_{0:0000}", throwAttackEffectId.ToInt()); }
		}
	}
}
