/*
 * Bundles an actor's model, view and controller, wires them together on construction and tears
 * them down together, and tracks pause state as bit flags. The constructor calls Init on the
 * model, then the view, then the controller, skipping any that are null, and then InitPause. Pause
 * requests are ORed into one mask. Two more masks record the levels the actor ignores: one is
 * cleared again by RemovePause and the other lasts for the actor's life. SetPauseColor and
 * SetResumeColor choose a state value for the view from the SKILL and UI_PAUSE bits.
 */
namespace Saga
{
	public class Actor 
	{
		/// <summary>
		/// Each value is a single bit, so levels can be combined with | and tested with &amp;; NONE
		/// is the empty mask.
		/// </summary>
		public enum PauseLevel
		{
			NONE		= 0,
			SKILL		= 2,
			UI_PAUSE	= 4,
			/// <summary>The pause a skill puts the battle in.</summary>
			USE_SKILL_PAUSE	= SKILL,
		}

		public ActorModel model;
		public ActorView view;
		public ActorController controller;
		public ActorAI logic;
		public ActorAI skillLogic;

		private PauseLevel pauseLevel						= PauseLevel.NONE;
		private PauseLevel onceIgnorePauseLevel				= PauseLevel.NONE;
		private PauseLevel everIgnorePauseLevel				= PauseLevel.NONE;

		public Actor(ActorModel _model, ActorView _view, ActorController _controller)
		{
			model						= _model;
			view						= _view;
			controller					= _controller;
			if ( model != null )
			{
				model.Init(view);
			}
			if ( view != null )
			{
				view.Init(model, controller);
			}
			if ( controller != null )
			{
				controller.Init(model, view);
			}
			InitPause();
		}

		public string ActorId
		{
			get { return model != null ? model.actorId : string.Empty; }
		}

		/// <summary>
		/// The skill's logic, when set, takes precedence over the regular logic.
		/// </summary>
		public ActorAI CurrentLogic
		{
			get { return skillLogic == null ? logic : skillLogic; }
		}

		/// <summary>
		/// Each part is disposed only if present, and then every reference, including both logic
		/// fields, is cleared; _isSpawn is passed on to the view only.
		/// </summary>
		public virtual void Dispose(bool _isSpawn=false)
		{
			if ( model != null)
			{
				model.Dispose();
			}
			if ( view != null )
			{
				view.Dispose(_isSpawn);
			}
			if ( controller != null )
			{
				controller.Dispose();
			}
			model = null;
			view = null;
			controller = null;
			logic = null;
			skillLogic = null;
		}

		public static Actor CreateCharacterBase( string _actorId, Character _info, bool useCache = false )
		{
			CharacterBaseController cont = new CharacterBaseController();
			CharacterBaseModel model = new CharacterBaseModel( _actorId, _info );
			CharacterBaseView view = CharacterBaseView.CreateCharacter( _info, useCache );
			Actor actor = new Actor( model, view, cont );
			return actor;
		}
#region Pause
		/// <summary>
		/// Adds bits without clearing any others, so SKILL followed by UI_PAUSE leaves 6. Returns
		/// the combined mask.
		/// </summary>
		public PauseLevel SetPause( PauseLevel _pauseLevel )
		{
			return pauseLevel |= _pauseLevel;
		}

		public PauseLevel SetIgnorePause( PauseLevel _pauseLevel )
		{
			return onceIgnorePauseLevel |= _pauseLevel;
		}

		protected PauseLevel SetEverIgnorePause( PauseLevel _pauseLevel )
		{
			return everIgnorePauseLevel |= _pauseLevel;
		}

		/// <summary>
		/// True if any queried bit is in either ignore mask; with a one-time ignore of SKILL,
		/// asking about SKILL|UI_PAUSE returns true.
		/// </summary>
		public bool IsIgnorePause( PauseLevel _pauseLevel )
		{
			return ( 0 != ( onceIgnorePauseLevel & _pauseLevel ) || 0 != (everIgnorePauseLevel & _pauseLevel) );
		}

		/// <summary>
		/// Clears the given bits from the pause mask and from the one-time ignore mask, but leaves
		/// the permanent ignore mask untouched.
		/// </summary>
		public PauseLevel RemovePause( PauseLevel _pauseLevle )
		{
			onceIgnorePauseLevel &= ~_pauseLevle;
			return pauseLevel &= ~_pauseLevle; 
		}

		protected virtual void InitPause()
		{
			// view is a MonoBehaviour, so this test also fails for a destroyed view, not only a
			// null one.
			if(view)
			{
				view.gameObject.layer = UnityEngine.LayerMask.NameToLayer ("FieldObject");
			}
		}

		public string GetName()
		{
			return GetType().Name;
		}
#endregion

		protected void Log(string message)
		{
		}

#region Pause.Color
		public void SetPauseColor( PauseLevel _pauseLevel )
		{
			if ( ( _pauseLevel & PauseLevel.SKILL ) == PauseLevel.SKILL || ( _pauseLevel & PauseLevel.UI_PAUSE ) == PauseLevel.UI_PAUSE )
			{
				if( view != null )
				{
					// UI_PAUSE alone gives state 2, and any mask with the SKILL bit gives 32, so
					// SKILL|UI_PAUSE also gives 32. A mask with neither bit leaves the view
					// untouched.
					int state = 1 << 1;
					if( ( _pauseLevel & PauseLevel.SKILL ) == PauseLevel.SKILL )
					{
						state = 1 << 5;
					}
					view.SetPauseColor( state );
				}
			}
		}
			
		/// <summary>
		/// Chooses the state the same way as SetPauseColor, so a resume hands the view the same
		/// value as its matching pause.
		/// </summary>
		public void SetResumeColor( PauseLevel _pauseLevel )
		{
			if ( ( _pauseLevel & PauseLevel.SKILL ) == PauseLevel.SKILL || ( _pauseLevel & PauseLevel.UI_PAUSE ) == PauseLevel.UI_PAUSE )
			{
				if( view != null )
				{
					int state = 1 << 1;
					if( ( _pauseLevel & PauseLevel.SKILL ) == PauseLevel.SKILL )
					{
						state = 1 << 5;
					}
					view.SetResumeColor( state );
				}
			}
		}
#endregion
		public virtual void OnPause()
		{
			if (!view) return;

			view.OnPause();
		}

		public virtual void OnResume()
		{
			if (!view) return;

			view.OnResume();
		}

		/// <summary>
		/// Lets an Actor be tested with if (actor), which is true whenever the reference is not
		/// null.
		/// </summary>
		public static implicit operator bool(Actor exists)
	    {
	        return exists != null;
	    }
	}
}
