/*
 * Lays out character icons as an InfiniteScroll grid in which each scroll item is a row of
 * colCount icons. Initialize stores a master list, by default every character in the GameManager
 * holder, and copies it into the working list. Generate sets the column count and starts a
 * coroutine that sizes the scroll to the number of rows. Rows register through AddRows, read their
 * slice with GetsCharacter, and route icon clicks, long presses and post-update notices back
 * through the CallOn methods, which raise this class's events only when they have subscribers.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using System;

using Saga.InfiniteScrolls;


namespace Saga
{
    public class CharactersListGenerator : MonoBehaviour
    {

        [SerializeField]private InfiniteScroll infiniteScroll;

        private RectTransform rectTransform;
        /// <summary>
        /// Registered rows, kept in registration order; used to rebuild icons on regeneration and
        /// to search icons by character id.
        /// </summary>
        private List<CharactersListGeneratorRow> rowsList = new List<CharactersListGeneratorRow>();

        // ----------------------------------------------------------
        // characters
        private List<Character> __charactersMaster__;
        /// <summary>
        /// Working copy that GetsCharacter slices; InitializeList rebuilds it from the master.
        /// </summary>
        private List<Character> characters;
        // ----------------------------------------------------------

        private int colCount;

        private bool isInitialized = false;

        public event Action<Character> onClick = null;

        /// <summary>
        /// アイコン長押し時に呼び出すデリゲート
        /// </summary>
        public event Action<Character> onLongPress = null;

        /// <summary>
        /// アイコンインスタンス生成後、毎回コールされる
        /// </summary>
        public event Action<Character> onPostUpdateItem = null;

        public bool isDoneInitializeCoroutine()
        {
            return infiniteScroll.isDoneInitializeCoroutine;
        }
        /// <summary>
        /// このクラスを使用するクライアント側は最初に呼んでください
        /// </summary>
        public void Initialize(List<Character> _characters = null)
        {
            rectTransform = this.transform as RectTransform;

            // With no list given, every value from the character holder is shown, in the holder's
            // order.
            if( _characters == null )
            {
                _characters = new List<Character>();
                foreach( var kvp in GameManager.Instance.charactersHolder.Gets() )
                {
                    _characters.Add( kvp.Value );
                }
            }
            SetMaster( _characters );

            InitializeList();

            FitParent();

            this.isInitialized = true;
        }


        /// <summary>
        /// colCount must be positive. It is assigned before StartCoroutine because the coroutine
        /// runs synchronously up to its first yield and uses it at once.
        /// </summary>
        public void Generate(int _colCount)
        {
            if (isInitialized)
            {
                // Already initialized: only re-fit, since the parent may have changed size.
                FitParent();
            }
            else
            {
                Initialize();
            }
            colCount = _colCount;
            StartCoroutine(GenerateCroutine());
        }

        private IEnumerator GenerateCroutine()
        {
            // On a repeat run, rows rebuild their icons for the new column count before the scroll
            // data is reset.
            if (infiniteScroll.isInitialized){
                RowsInitialize();
                infiniteScroll.ResetData();
            }

            // E.g. 10 characters at 4 columns gives ceil(2.5) = 3 rows, the last one partly
            // filled.
            infiniteScroll.Initialize(Mathf.CeilToInt((float)characters.Count / (float)colCount), 0, true);

            while (!infiniteScroll.isDoneInitializeCoroutine)
            {
                yield return null;
            }

            // 表示処理は１つ分でよい
            infiniteScroll.ShowLatestItem(0, 1);
        }

        private void RowsInitialize()
        {
            foreach (CharactersListGeneratorRow row in rowsList){
                row.Initialize();
            }
        }

        private void SetMaster(List<Character> _characters)
        {
            __charactersMaster__ = _characters;
        }

        private void FitParent()
        {
            // Assumes the parent is a RectTransform and copies its current width and height.
            var rectTransformParent = this.transform.parent.transform as RectTransform;
            rectTransform.sizeDelta = new Vector2(rectTransformParent.rect.width, rectTransformParent.rect.height);
        }


        /// <summary>
        /// Checks rows in registration order and returns the first icon whose character id matches,
        /// or null.
        /// </summary>
        public CharacterIcon GetListItemByUniqueId(int _characterId)
        {
            CharacterIcon ret = null;

            for( int i = 0;  i< rowsList.Count; i++ )
            {
                ret = rowsList[ i ].GetItemByCharacterId( _characterId );
                if( ret != null )
                {
                    break;
                }
            }

            return ret;
        }

        public CharacterIcon GetListItemByEquipment(Character _character)
        {
            CharacterIcon ret = null;

            for (int i = 0; i < rowsList.Count; i++)
            {
                ret = rowsList[i].GetItemByCharacterId( _character );
                if (ret != null)
                {
                    break;
                }
            }

            return ret;
        }


        public void AddRows( CharactersListGeneratorRow _row )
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


        public void CallOnClickIcon( Character _character )
        {
            if( onClick == null )
            {
                return;
            }
            onClick( _character );
        }


        public void CallOnLongPressIcon( Character _character )
        {
            if( onLongPress == null )
            {
                return;
            }
            onLongPress( _character );
        }


        public void CallOnPostUpdateItem(CharacterIcon _icon, Character _character )
        {
            if( onPostUpdateItem == null )
            {
                return;
            }
            onPostUpdateItem( _character );
        }


        /// <summary>
        /// Row _rowCount covers indices _rowCount*colCount up to the next row's start, skipping any
        /// past the end. With 10 characters and 4 columns, row 2 covers 8 to 11 and returns only 8
        /// and 9; a row past the data returns an empty list.
        /// </summary>
        public List<Character> GetsCharacter( int _rowCount )
        {
            List<Character> characters = new List<Character>();

            int columnStartIndex = _rowCount * colCount;

            for( int i = columnStartIndex; i < columnStartIndex + colCount; i++ )
            {
                if( i < this.characters.Count )
                {
                    characters.Add( this.characters[ i ] );
                }
            }

            return characters;
        }

        public void InitializeList()
        {
            characters = new List<Character>( __charactersMaster__ );
        }

        /// <summary>
        /// スクロール内のコンテンツを返す
        /// </summary>
        public Transform GetScrollContens()
        {
            return infiniteScroll.transform;
        }
    }
}
