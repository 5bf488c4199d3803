/*
 * One row of the character grid, holding colCount CharacterIcon children that it fills with the
 * generator's characters for the row index the scroll asks for. It registers with the generator on
 * Awake. The generator re-runs Initialize when regenerating, which grows or shrinks the icon set
 * to the current column count. Icon clicks and long presses are forwarded to the generator, which
 * raises its own events.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using System;

using Saga.InfiniteScrolls;

namespace Saga
{
    public class CharactersListGeneratorRow : UIBehaviour, InfiniteScrolls.Item
    {
        [SerializeField]private CharactersListGenerator generator;
        [SerializeField] private CharacterRawIcon.DefineParts defineParts = CharacterRawIcon.DefineParts.BASIC_ICON;

        private List<CharacterIcon> children = new List<CharacterIcon>();
        private List<Character> characters = new List<Character>();

        protected override void Awake()
        {
            base.Awake();
            this.generator.AddRows( this );
            Initialize();
        }

        public void Initialize()
        {
            int colCount = generator.GetColumnCount();

            // Walks up to the larger of the target and current counts. E.g. 5 icons at 3 columns
            // destroys icons 3 and 4; 2 icons at 4 columns keeps 0 and 1 and creates 2 and 3.
            int maxCount = Mathf.Max( colCount, children.Count );
            for ( int i = 0; i < maxCount; i++ )
            {
                if( colCount <= i && colCount < children.Count )
                {
                    GameObject.Destroy( children[ i ].gameObject );
                    // The slot is nulled rather than removed so later indices stay valid during
                    // the loop; RemoveAll compacts the list afterwards.
                    children[ i ] = null;
                }
                else if( i < children.Count )
                {
                    continue;
                }
                else
                {
                    // Clones the shared icon prefab from Resources; a CharacterIcon is added if
                    // the prefab lacks one.
                    GameObject instantiate = GameObject.Instantiate(Resources.Load<GameObject>("Common/IconChara")) as GameObject;

                    CharacterIcon childObject = instantiate.GetComponent<CharacterIcon>();
                    if( childObject == null )
                    {
                        childObject = instantiate.AddComponent<CharacterIcon>();
                    }

                    // false keeps the icon's local layout instead of its world position.
                    childObject.transform.SetParent(this.transform, false);

                    childObject.notifyClicked = (Character _chara) =>
                    {
                        this.generator.CallOnClickIcon( _chara );
                    };

                    childObject.longPressedAction = ( CharacterIcon _charaIcon ) =>
                    {
                        this.generator.CallOnLongPressIcon( _charaIcon.character );
                    };

                    childObject.ChangeScale( 1.2f );

                    children.Add( childObject );
                }
            }
            children.RemoveAll( x => x == null );
        }


        public void UpdateItem( int count )
        {
            StartCoroutine( UpdateItemCoroutine(count) );
        }

        /// <summary>
        /// The row's slice is fetched once at the start, then one icon is filled or hidden per
        /// frame; icons beyond the slice, as in the last partial row, are hidden.
        /// </summary>
        private IEnumerator UpdateItemCoroutine( int count )
        {
            characters = generator.GetsCharacter( count );


            for( int i = 0; i < children.Count; i++ )
            {
                var child = children[ i ];

                if( i < characters.Count )
                {
                    child.Initialize( characters[i], defineParts );
                    child.gameObject.SetActive( true );

                    generator.CallOnPostUpdateItem( child, characters[i] );
                }
                else
                {
                    child.gameObject.SetActive( false );
                }

                yield return null;
            }
        }

        /// <summary>
        /// 該当するIDからItemを取得する
        /// </summary>
        public CharacterIcon GetItemByCharacterId( int _characterId )
        {
            // Returns the first icon whose character id matches, or null.
            return children.Find( x => x.character.characterId == _characterId );
        }

        public CharacterIcon GetItemByCharacterId( Character _character )
        {
            return children.Find( x => x.character.characterId == _character.characterId );
        }
    }
}
