/*
 * Stores a skill's settings and its steps as one Unity asset, with one serialized list per step
 * type plus a combined sequences list hidden from the inspector. Copy rebuilds all lists from
 * another asset. It creates a fresh step for each source step, copies into it, and adds it to both
 * its typed list and sequences. GetNextSequenceId counts the steps across the typed lists to give
 * the next id.
 */
using UnityEngine;
using System.Collections.Generic;


//--------------------------------------------------------------------------
/// <summary>
/// スキル効果データ
/// </summary>
//--------------------------------------------------------------------------
namespace Saga
{
	// sequenceを保存するの、SkillSeqDataなので、
	// Sequence毎のデータを持つクラスも入れる(入れとかなきゃコンパイルが通らない)
	public class SkillSeqData : ScriptableObject
	{
		[SerializeField]
		public string								name								= null;
		[SerializeField]
		public int									skillId								= 0;
		[SerializeField]
		public int									skillRate							= 0;
		[SerializeField]
		public int									skillGrowRate						= 0;

		[SerializeField]
		public SkillConst.AnimType					animType							= SkillConst.AnimType.NONE;

		/////////////////////////////////////////////////////////////////////////////////////////
		// [SerializeField]で宣言してあるこの下のシーケンスは全体をまとめるための変数である。
		// 実際の動作はSkillSeqDataを参照している。
		/////////////////////////////////////////////////////////////////////////////////////////

		[HideInInspector]
		public List<SkillSequence>					sequences							= new List<SkillSequence>();

		[SerializeField]
		public List<SkillSeqActivate>				seqActivate							= new List<SkillSeqActivate>();
		[SerializeField]
		public List<SkillSeqEffect>					seqEffect							= new List<SkillSeqEffect>();
		[SerializeField]
		public List<SkillSeqObject>					seqObject							= new List<SkillSeqObject>();
		[SerializeField]
		public List<SkillSeqMove>					seqMove								= new List<SkillSeqMove>();
		[SerializeField]
		public List<SkillSeqSound>					seqSE								= new List<SkillSeqSound>();
		[SerializeField]
		public List<SkillSeqHeavyIgnore>			seqHeavy							= new List<SkillSeqHeavyIgnore>();

		/// <summary>
		/// Total step count, so ids run from 0 upward: 2 activate and 3 effect steps make the next
		/// id 5. The sequences list is not counted.
		/// </summary>
		public int GetNextSequenceId()
		{
			return seqActivate.Count + seqEffect.Count + seqObject.Count + seqMove.Count + seqSE.Count + seqHeavy.Count;
		}

		/// <summary>
		/// Deep-copies every step list. sequences is cleared first, so copying into a used
		/// instance replaces the old steps.
		/// </summary>
		public void Copy(SkillSeqData _base)
		{
			skillId					= _base.skillId;
			skillRate				= _base.skillRate;
			skillGrowRate			= _base.skillGrowRate;
			animType				= _base.animType;
            // A null or empty source name leaves this asset's name unchanged.
            if (!string.IsNullOrEmpty(_base.name))
            {
				name				= string.Copy(_base.name);
			}

			// sequences is refilled in type order (activate, effect, object, move, sound, heavy),
			// not in the source's sequences order.
			sequences.Clear();
			seqActivate.Clear();
			seqEffect.Clear();
			seqObject.Clear();
			seqMove.Clear();
			seqSE.Clear();
			seqHeavy.Clear();
			for (int i = 0; i < _base.seqActivate.Count; ++i)
			{
				SkillSeqActivate activate = new SkillSeqActivate();
				activate.Copy(_base.seqActivate[i]);
				seqActivate.Add(activate);
				sequences.Add(activate);
			}
			for (int i = 0; i < _base.seqEffect.Count; ++i)
			{
				SkillSeqEffect effect = new SkillSeqEffect();
				effect.Copy(_base.seqEffect[i]);
				seqEffect.Add(effect);
				sequences.Add(effect);
			}
			for (int i = 0; i < _base.seqObject.Count; ++i)
			{
				SkillSeqObject obj = new SkillSeqObject();
				obj.Copy(_base.seqObject[i]);
				seqObject.Add(obj);
				sequences.Add(obj);
			}
			for (int i = 0; i < _base.seqMove.Count; ++i)
			{
				SkillSeqMove move = new SkillSeqMove();
				move.Copy(_base.seqMove[i]);
				seqMove.Add(move);
				sequences.Add(move);
			}
			for (int i = 0; i < _base.seqSE.Count; ++i)
			{
				SkillSeqSound se = new SkillSeqSound();
				se.Copy(_base.seqSE[i]);
				seqSE.Add(se);
				sequences.Add(se);
			}
			for (int i = 0; i < _base.seqHeavy.Count; ++i)
			{
				SkillSeqHeavyIgnore heavy = new SkillSeqHeavyIgnore();
				heavy.Copy(_base.seqHeavy[i]);
				seqHeavy.Add(heavy);
				sequences.Add(heavy);
			}
		}
	}
}
