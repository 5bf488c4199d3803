/*
 * Defines the steps every battle mode must supply: start with parameters, wait for skill data,
 * expose the shared battle data, end waves and the battle, fill the result view and leave the
 * scene. Only subclasses can set readyForStart.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Saga
{
	public abstract class BattleProcess : MonoBehaviour, IDisposable
	{
		public int battleId = 1;

        /// <summary>
        /// Public to read, set only by subclasses; ArenaBattleProcess sets it when server replies
        /// arrive.
        /// </summary>
        public bool readyForStart { get; protected set; }

		protected BattleProcess()
		{

		}

		/// <summary>
		/// バトル開始.
		/// </summary>
        /// <param name="_params">パラメータ</param>
        public abstract void BattleStart(Dictionary<string, object> _params = null);

        public abstract IEnumerator WaitForLoadSkillData();

        /// <summary>
        /// バトルデータを取得.
        /// </summary>
        /// <returns>バトルデータ</returns>
        public abstract Dictionary<string, object> GetBattleData();

        /// <summary>
        /// バトルの終了処理.
        /// </summary>
        /// <param name="_params">パラメータ</param>
        public abstract void BattleEnd(Dictionary<string, object> _params = null);

		/// <summary>
		/// ウェーブの終了処理.
		/// </summary>
		/// <param name="_params">Parameters.</param>
		public abstract void WaveEnd(Dictionary<string, object> _params = null);

        /// <summary>
        /// バトルリザルトの所定の位置にUI要素を追加する
        /// </summary>
        /// <param name="_params">Parameters</param>
        public abstract void BattleResultEnd(Dictionary<string, object> _params = null);

        /// <summary>
        /// シーンを移行する(戻る)
        /// </summary>
        public abstract void BackScene();

        public virtual void Dispose()
        {
        }

        /// <summary>
        /// By default high speed and auto play report false and ignore writes; subclasses enable
        /// them by overriding.
        /// </summary>
        public virtual bool HighSpeedPlay { get { return false; } set { } }

        public virtual bool AutoPlay { get { return false; } set { } }
	}
}
