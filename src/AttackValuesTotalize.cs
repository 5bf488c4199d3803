/*
 * Keeps a running damage total for each pair of character id and actor id, and returns the totals
 * as a list sorted from highest to lowest. Add finds the pair's entry, creating it at zero if it
 * is missing, then adds the value. GetForRanking copies the entry list, can break ties at random,
 * sorts it and stores the result. While that stored list exists and caching is requested, later
 * calls return it unchanged. Only Clear resets it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Saga
{
	public class AttackValuesTotalize
	{
		public class AttackValueParams
		{
			public string actorId;
			public int characterId;
			public int value;
			
			public AttackValueParams( string _actorId, int _characterId, int _value )
			{
				this.actorId = _actorId;
				this.characterId = _characterId;
				value = _value;
			}
		}
		
		//総ダメージ
		private List< AttackValueParams > charactersTotalList;
		/// <summary>
		/// Holds the list that GetForRanking built last. It is null until the first build and again
		/// after Clear.
		/// </summary>
		private List< AttackValueParams > rankingCache = null;
		
		
		
		public AttackValuesTotalize()
		{
			charactersTotalList = new List< AttackValueParams >();
		}
		
		
		/// <summary>
		/// Returns -1 when no entry matches both the character id and the actor id. Actor ids count
		/// as equal when CompareTo gives 0.
		/// </summary>
		public int IndexOf( int _characterId, string _actorId )
		{
			return charactersTotalList.FindIndex(item => {
				return ( item.characterId == _characterId ) &&
					   ( item.actorId.CompareTo( _actorId ) == 0 );
			});
		}
		
		public void Add( int _characterId, string _actorId, int _value )
		{
			int index = IndexOf( _characterId, _actorId );
			if( index == -1 )
			{
				// A new pair starts at zero, so even Add with a value of 0 puts the pair into the
				// ranking.
				AttackValueParams param = new AttackValueParams( _actorId, _characterId, 0 );
				charactersTotalList.Add( param );
				index = charactersTotalList.IndexOf( param );
			}
			
			// A zero value leaves the total as it is, but the entry above has still been created.
			if( _value != 0 )
			{
				charactersTotalList[index].value += _value;
			}
		}
		
		public void Clear()
		{
			charactersTotalList.Clear();
			rankingCache = null;
		}
		
		/// <summary>
		/// With _useCache true and a stored list present, that same list object is returned and
		/// _isAvoidSameMvp has no effect.
		/// </summary>
		public List< AttackValueParams > GetForRanking( bool _useCache = true, bool _isAvoidSameMvp = false )
		{
			if( _useCache && rankingCache != null )
			{
				return rankingCache;
			}
			
			List< AttackValueParams > cloneList = new List< AttackValueParams >( charactersTotalList );
			
			if( _isAvoidSameMvp )
			{
				cloneList = AvoidSameMvp( cloneList );
			}
			
			// Sorts in descending order, so totals of 30 and 50 come out as 50 then 30.
			cloneList.Sort(( AttackValueParams a, AttackValueParams b ) =>
			{
				return b.value - a.value;
			});
			
			rankingCache = cloneList;
			
			return cloneList;
		}
		
		/// <summary>
		/// Shuffles the list, then walks it while tracking the largest value seen so far. An entry
		/// that equals that nonzero maximum gets BattleRandom.Next(1, 100) added to it. For
		/// example, shuffled values 50, 50, 20 might become 50, 57, 20, and the maximum then
		/// becomes 57.
		/// </summary>
		private static List< AttackValueParams > AvoidSameMvp( List< AttackValueParams > _list )
		{
			_list = _list.Shuffle();
			
			int prevValue = 0;
		
			for( int i = 0; i < _list.Count; ++i )
			{
				AttackValueParams param = _list[ i ];
				
				if( prevValue != 0 && prevValue == param.value )
				{
					param.value += BattleRandom.Next( 1, 100 );
				}
				
				prevValue = Mathf.Max( prevValue, param.value );
			}
				
			return _list;
		}
	}
}
