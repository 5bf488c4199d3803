/*
 * Lists the characters whose orb slots hold a given orb in any state other than EQUIPED, four to a
 * row, in an infinite scroll. Initialize(Item) stores the item and rebuilds charaIdList. If the
 * list is empty it returns false and leaves the scroll untouched; otherwise it sets the row count.
 * Row objects read charaIdList and turn a row number into a start index through CountToIndex.
 */
using Saga.InfiniteScrolls;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Saga
{
    public class OrbCharactorScrollPanel : MonoBehaviour
    {
        public const int COLUMN_COUNT = 4;

        // 設定したガチャモデル
        public GachaModel gachaModel;
        
        [SerializeField] private InfiniteScroll infScroll;

        protected Item item;
        public List<int> charaIdList;

        // ---------------------------------------------------------------
        /** 初期処理 */
        public bool Initialize(Item _item)
        {
            this.item = _item;

            // The count comes from charaIdList, which is rebuilt on every call, so earlier results
            // never carry over.
            int orbCharaCount = this.CheckOrbCharaCount();
            if (orbCharaCount == 0)
            {
                return false;
            }

            this.StartCoroutineInitialize();

            return true;
        }

        // ---------------------------------------------------------------
        // ガチャを引くためのオーブを装備しているキャラがいるかどうか
        protected int CheckOrbCharaCount()
        {
            charaIdList = new List<int>();
            List<Character> charaList = new List<Character>(GameManager.Instance.charactersHolder.Gets().Values);

            foreach (Character _chara in charaList)
            {
                // Six orb slots are checked for each character; the break adds a character at most
                // once even when several slots match.
                for (int i = 0; i < 6; i++)
                {
                    if (_chara.GetOrbId(i) == this.item.id && _chara.GetOrbState(i) != Character.OrbState.EQUIPED)
                    {
                        charaIdList.Add(_chara.characterId);
                        break;
                    }
                }
            }
            return charaIdList.Count;
        }

        // -------------------------------------------------------------------
        /** コルーチン走らせる */
        public void StartCoroutineInitialize() {
            // The coroutine reaches its end without a yield, so Unity runs it to completion within
            // this call; the object must be active for StartCoroutine.
            StartCoroutine(this.Initialize());
        }

        // ---------------------------------------------------------------
        // 初期化が終わるまで検知する.
        private IEnumerator Initialize() {

            // 表示する行数を指定.
            int lineCount = Mathf.CeilToInt(charaIdList.Count / (float)COLUMN_COUNT);
            // The row count is the id count divided by four and rounded up: 9 ids give 3 rows.
            this.infScroll.Initialize(lineCount);

            yield break;
        }      

        // ---------------------------------------------------------------
        // インデックス変換
        public int CountToIndex(int _count, int _offset) {
            if (_count == 0) {
                return _offset;
            }
            // The zero check returns what the formula would give anyway; for example, row 2 with
            // offset 1 gives 2*4+1 = 9.
            int index = _count * COLUMN_COUNT;
            return index + _offset;
        }
    }

// クラス終わり
} // 名前空間終わり
