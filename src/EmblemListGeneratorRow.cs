/*
 * A row of GuildIcon clones that shows one slice of equipment or skill ids from its
 * EmblemListGenerator. It registers itself on Awake and sizes its icon set to the generator's
 * column count. UpdateItem, called with a row index, fills as many icons as the slice has ids and
 * hides the rest. Only clicks are wired back to the generator.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System;

using Saga.InfiniteScrolls;

namespace Saga
{
    public class EmblemListGeneratorRow : UIBehaviour, InfiniteScrolls.Item
    {
        [SerializeField]private EmblemListGenerator generator;
        /// <summary>
        /// Template cloned for each icon in the row.
        /// </summary>
        [SerializeField]private GuildIcon baseObject;

        private RectTransform rectTransform;

        private List<GuildIcon> children = new List<GuildIcon>();
        private List<int> equipments = new List<int>();
        private List<int> skills = new List<int>();

        void Awake()
        {
            this.rectTransform = this.transform as RectTransform;
            this.generator.AddRows( this );
            Initialize();
        }

        public void Initialize()
        {
            int colCount = generator.GetColumnCount();

            // Reconciles the icons the same way as the character row. Icons at or past colCount
            // are destroyed when there are too many, missing ones are cloned from baseObject, and
            // existing ones are kept. Nulled slots are removed after the loop so indices stay
            // valid during it.
            int maxCount = Mathf.Max( colCount, children.Count );
            for ( int i = 0; i < maxCount; i++ )
            {
                if( colCount <= i && colCount < children.Count )
                {
                    GameObject.Destroy( children[ i ].gameObject );
                    children[ i ] = null;
                }
                else if( i < children.Count )
                {
                    continue;
                }
                else
                {
                    GuildIcon childObject = GameObject.Instantiate( this.baseObject ) as GuildIcon;
                    childObject.transform.SetParent(this.transform, false);
                    childObject.notifyClickedIcon = (GuildIcon _icon) =>
                    {
                        this.generator.CallOnClickIcon( _icon );
                    };
                    children.Add( childObject );
                }
            }
            children.RemoveAll( x => x == null );
        }


        /// <summary>
        /// Branches on the generator's type on each call, so the row follows a type change at the
        /// next update. All icons are filled within the same frame, unlike the character row's
        /// coroutine.
        /// </summary>
        public void UpdateItem( int count )
        {
            if( generator.type == EmblemListGenerator.Type.EQUIPMENT )
            {
                equipments = generator.GetsEquipment( count );
                for(int i = 0; i < children.Count; i++ )
                {
                    var child = children[ i ];
                    if( i < equipments.Count )
                    {
                        // Passes the id as the equipment argument with null for the skill; the
                        // skill branch swaps them.
                        child.Initialize( equipments[ i ], null );
                        child.transform.gameObject.SetActive( true );

                        generator.CallOnPostUpdateItem( child );
                    }
                    else
                    {
                        child.transform.gameObject.SetActive( false );
                    }
                }

                // The row itself is activated whenever it is updated, even when its slice is
                // empty.
                this.gameObject.SetActive( true );
            }
            else
            {
                skills = generator.GetsSkill( count );
                for( int i = 0; i < children.Count; i++ )
                {
                    var child = children[ i ];
                    if(i < skills.Count)
                    {
                        child.Initialize( null, skills[ i ] );
                        child.transform.gameObject.SetActive( true );

                        generator.CallOnPostUpdateItem( child );
                    }
                    else
                    {
                        child.transform.gameObject.SetActive( false );
                    }
                }

                this.gameObject.SetActive( true );
            }
        }
    }
}
