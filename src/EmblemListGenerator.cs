/*
 * Builds the same row-based InfiniteScroll grid as the character list, but for integer ids of
 * either equipment or skills, chosen by the type field. Initialize stores the given ids as the
 * master for the current type only and copies them into the working list. Generate sets colCount
 * and starts a coroutine that sizes the scroll to ceil(ids / colCount) rows. Only the list for the
 * current type is filled, so type must be set before Initialize and left unchanged. Initialize
 * must also be called before Generate, which never calls it itself. Rows slice ids with
 * GetsEquipment or GetsSkill and report icon events through the CallOn methods.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using System;

using Saga.InfiniteScrolls;


namespace Saga
{
    public class EmblemListGenerator : MonoBehaviour
    {
        public enum Type
        {
            EQUIPMENT,
            SKILL,
        }

        [SerializeField]private InfiniteScroll infiniteScroll;

        private RectTransform rectTransform;
        private List<EmblemListGeneratorRow> rowsList = new List<EmblemListGeneratorRow>();

        // ----------------------------------------------------------
        // equipments
        private List<int> __masterEquipment__;
        private List<int> equipments;
        // ----------------------------------------------------------
        // skills
        private List<int> __masterSkill__;
        private List<int> skills;
        // ----------------------------------------------------------

        private int colCount;

        private bool isInitialized = false;

        /// <summary>
        /// Selects which master and working lists every method reads and writes.
        /// </summary>
        public Type type;
        // 親にあわせるかどうか
        [SerializeField]private bool fitParent = true;

        public event Action<GuildIcon> onClick = null;

        /// <summary>
        /// アイコン長押し時に呼び出すデリゲート
        /// </summary>
        public event Action<GuildIcon> onLongPress = null;

        /// <summary>
        /// アイコンインスタンス生成後、毎回コールされる
        /// </summary>
        public event Action<GuildIcon> onPostUpdateItem = null;

        public bool isDoneInitializeCoroutine()
        {
            return infiniteScroll.isDoneInitializeCoroutine;
        }


        /// <summary>
        /// このクラスを使用するクライアント側は最初に呼んでください
        /// </summary>
        public void Initialize( List<int> _ids )
        {
            rectTransform = this.transform as RectTransform;

            SetMaster( _ids );

            InitializeList();

            if( fitParent )
            {
                FitParent();
            }

            this.isInitialized = true;
        }


        public void Generate( int _colCount )
        {
            // Re-fits only when fitParent is set.
            if( isInitialized && fitParent)
            {
                FitParent();
            }
            colCount = _colCount;
            StartCoroutine( GenerateCroutine() );
        }

        private IEnumerator GenerateCroutine()
        {
            // On regeneration, rows rebuild their icons for the new column count before the scroll
            // data is reset.
            if( infiniteScroll.isInitialized )
            {
                RowsInitialize();
                infiniteScroll.ResetData();
            }

            // Counts only the list for the current type; e.g. 7 skills at 3 columns gives
            // ceil(2.33) = 3 rows.
            int itemCount = type == Type.EQUIPMENT ? equipments.Count : skills.Count;
            infiniteScroll.Initialize( Mathf.CeilToInt( (float)itemCount / (float)colCount ), 0, true );

            while( !infiniteScroll.isDoneInitializeCoroutine )
            {
                yield return null;
            }

            // 表示処理は１つ分でよい
             infiniteScroll.ShowLatestItem( 0, 1 );
        }

        private void RowsInitialize()
        {
            foreach(EmblemListGeneratorRow row in rowsList)
            {
                row.Initialize();
            }
        }

        /// <summary>
        /// Stores the caller's list as given; InitializeList then makes the working copy.
        /// </summary>
        private void SetMaster( List<int> _ids )
        {
            if( type == Type.EQUIPMENT )
            {
                __masterEquipment__ = _ids;
            }
            else
            {
                __masterSkill__ = _ids;
            }
        }

        private void FitParent()
        {
            var rectTransformParent = this.transform.parent.transform as RectTransform;
            rectTransform.sizeDelta = new Vector2( rectTransformParent.rect.width, rectTransformParent.rect.height );
        }


        public void AddRows( EmblemListGeneratorRow _row )
        {
            if( rowsList.IndexOf( _row ) != -1  )
            {
                return;
            }

            rowsList.Add( _row );
        }

        public int GetColumnCount()
        {
            return colCount;
        }

        /// <summary>
        /// Each CallOn method is a null-guarded relay: without subscribers it does nothing.
        /// </summary>
        public void CallOnClickIcon( GuildIcon _icon )
        {
            if( onClick == null )
            {
                return;
            }
            onClick.Invoke( _icon );
        }


        public void CallOnLongPressIcon( GuildIcon _icon )
        {
            if( onLongPress == null )
            {
                return;
            }
            onLongPress.Invoke( _icon );
        }


        public void CallOnPostUpdateItem( GuildIcon _icon )
        {
            if( onPostUpdateItem == null )
            {
                return;
            }
            onPostUpdateItem.Invoke( _icon );
        }

        /// <summary>
        /// Returns the ids for row _rowCount, starting at _rowCount*colCount, with up to colCount
        /// entries, cut at the end of the list. E.g. with 7 ids at 3 columns, row 2 returns only
        /// the id at index 6.
        /// </summary>
        public List<int> GetsEquipment( int _rowCount )
        {
            List<int> equipments = new List<int>();

            int columnStartIndex = _rowCount * colCount;

            for( int i = columnStartIndex; i < columnStartIndex + colCount; i++ )
            {
                if( i < this.equipments.Count )
                {
                    equipments.Add( this.equipments[ i ] );
                }
            }

            return equipments;
        }

        /// <summary>
        /// Slices the skill list the same way GetsEquipment slices equipment.
        /// </summary>
        public List<int> GetsSkill( int _rowCount )
        {
            List<int> skills = new List<int>();

            int columnStartIndex = _rowCount * colCount;

            for( int i = columnStartIndex; i < columnStartIndex + colCount; i++ )
            {
                if( i < this.skills.Count )
                {
                    skills.Add( this.skills[ i ] );
                }
            }

            return skills;
        }

        /// <summary>
        /// Rebuilds only the working list for the current type; the other list stays as it was.
        /// </summary>
        public void InitializeList()
        {
            if( type == Type.EQUIPMENT )
            {
                equipments = new List<int>( __masterEquipment__ );
            }
            else
            {
                skills = new List<int>( __masterSkill__ );
            }
        }
    }
}
