/*
 * Spawns a treasure box under the BattleWorld object and wires its "holybox" child so the
 * controller receives fade events. Init adds a CharacterEffect to the first skinned or plain mesh
 * renderer, which the pause and resume color calls then use. SetPosition places the box and begins
 * a 0.7 s slide to a random point 1 to 3 units away on the XZ plane. Update moves the box along
 * that path each frame until it arrives, keeping its current height.
 */
using UnityEngine;
using System;

namespace Saga
{
	public class TresureView : ActorView
	{
		public TresureChildView childView;
		[HideInInspector]
		private CharacterEffect body;
		
		private float changeTime = 0;
		private float distanceTimer = 0;
		private Vector3 endPos = Vector3.zero;
		private Vector3 startPos = Vector3.zero;
		
		public static TresureView Create( UnityEngine.Object _treasureBoxAsset )
		{
			GameObject obj = UnityEngine.Object.Instantiate( _treasureBoxAsset ) as GameObject;
			TresureView view = obj.GetComponent<TresureView>();
			
			// Needs a scene object named "BattleWorld" that has a BattleWorldView.
			BattleWorldView world = UnityEngine.GameObject.Find( "BattleWorld" ).GetComponent<BattleWorldView>();
			view.transform.SetParent( world.transform, false );
			return view;
		}
		
		public void SetParent( Transform _parent )
		{
			transform.SetParent( _parent, false );
		}

		public override void Init( ActorModel _model, ActorController _contoller )
		{
			base.Init( _model, _contoller );
			
			// Needs a child named "holybox" that has a TresureChildView.
			childView = transform.Find( "holybox" ).GetComponent<TresureChildView>();
			childView.Init( null, null );
			// Registers the controller as a listener so it receives NotifyFadeStart and
			// NotifyFadeEnd.
			childView.notify.AddListener( _contoller );
			
			Renderer smr = GetComponentInChildren<SkinnedMeshRenderer>();
			// Falls back to a MeshRenderer when there is no SkinnedMeshRenderer.
			if( smr == null ) smr = GetComponentInChildren<MeshRenderer>();
			body = smr.gameObject.AddComponent<CharacterEffect>();
		}
		
		public override void Dispose( bool _isSpawn )
		{
			UnityEngine.Object.Destroy( this.gameObject );
		}
		
		public override void SetPauseColor( int _state )
		{
			body.OnBlackOut(_state);
		}
		
		public override void SetResumeColor( int _state )
		{
			body.OnBlackOutEnd(_state);
		}
		
		public void SetDisable()
		{
			gameObject.SetActive( false );
		}
		
		public void SetPosition( Vector3 _pos )
		{
			transform.position = _pos;
			
			// Integer Random.Range excludes its maximum, so the angle runs from -90 to 89 degrees
			// before it is converted to radians.
			int angleValue = UnityEngine.Random.Range( -90, 90 );
			float randomAngle = (angleValue / 180f) * Mathf.PI;
			float length = UnityEngine.Random.Range( 1.0f, 3.0f );
			
			// An angle of 0 with length 2 gives an offset of (2, 0); angles near ±90 point along
			// ±z.
			Vector2 posV2 = new Vector2( Mathf.Cos( randomAngle ) * length, Mathf.Sin( randomAngle ) * length );
			
			distanceTimer = 0;
			// Any nonzero changeTime makes Update start moving the box.
			changeTime = 0.7f;
			endPos = transform.position + new Vector3( posV2.x, 0, posV2.y );
			startPos = transform.position;
		}
		
		public void Update()
		{
			if( changeTime <= 0.0f )
			{
				return;
			}
			
			// Advances by deltaTime / 0.7, which at 60 fps is about 0.024 a frame, or roughly 42
			// frames to arrive.
			distanceTimer += Time.deltaTime / changeTime;
			distanceTimer = Mathf.Min( distanceTimer, 1.0f );
			Vector3 newPos = Vector3.Lerp( startPos, endPos, distanceTimer );
			// Only x and z follow the lerp; y stays at its current value.
			transform.position = new Vector3( newPos.x, transform.position.y, newPos.z );
			if( distanceTimer >= 1.0f  )
			{
				// Setting changeTime to zero stops further movement until SetPosition runs again.
				endPos = Vector3.zero;
				changeTime = 0;
			}
		}
	}

}
