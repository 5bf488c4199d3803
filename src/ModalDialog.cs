/*
 * Base for the dialogs in this code. Create instantiates the shared dialog root, attaches the
 * caller's component type through a delegate, wires the buttons for a MsgBoxButton layout, sizes
 * the panel, sets the title and sorts its canvas at order 95. Awake looks up title, contents,
 * button and panel by fixed paths, so the root prefab's hierarchy must match them. Each button
 * ends in Close, which reports the result to the stored callback with the dialog as sender and
 * then destroys the root. Button labels come from whichever text table is loaded, falling back
 * from main to error to start.
 */
using UnityEngine;
using System;
using Saga;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Saga
{
	public class ModalDialog : MonoBehaviour
	{
		/// <summary>
		/// Lets each subclass choose the component added to the new root, so Create can return it
		/// cast to that subclass.
		/// </summary>
		public delegate ModalDialog AddComponentDelegate(GameObject _gameObject);

		public static string DIALOG_PREFAB_NAME = "UI/DialogRoot";

		protected Text title;
		protected Button button;
		protected GameObject contents;
		protected GameObject panel;
		private Action<System.Object, MessageBoxConst.MsgBoxResult> OnResult;

		public static ModalDialog Create( string _title, Action<System.Object, MessageBoxConst.MsgBoxResult> _onResult, int _width, int _height, MessageBoxConst.MsgBoxButton _buttons, AddComponentDelegate _addComponent, Dictionary<string, System.Object> _params = null )
		{
			GameObject go = GameObject.Instantiate( Resources.Load<GameObject>( DIALOG_PREFAB_NAME ) ) as GameObject;
			// Unity runs Awake inside AddComponent on an active object, and SetButtons and
			// SetTitle below depend on the fields Awake finds.
			var dialog = _addComponent(go);
			dialog.OnResult = _onResult;
			// A null _params becomes an empty dictionary, so the shop button can query it without
			// a null check.
			dialog.SetButtons( _buttons, _params != null ? _params : new Dictionary<string, object>() );
			dialog.SetTitle( _title, _width, _height );
			dialog.gameObject.GetComponent<Canvas>().overrideSorting = true;
			dialog.gameObject.GetComponent<Canvas>().sortingOrder = 95;

			return dialog;
		}

		protected virtual void Awake()
		{
			title = transform.Find( "ModalDialog/ContentsRoot/Title" ).gameObject.GetComponent<Text>();
			contents = transform.Find( "ModalDialog/ContentsRoot/Contents" ).gameObject;
			button = transform.Find( "ModalDialog/Buttons/Button" ).gameObject.GetComponent<Button>();
			panel = transform.Find( "ModalDialog" ).gameObject;
			// An empty handler is registered for the back key while the dialog exists; Close
			// removes a back-key action again.
			SceneManager.Instance.AddBackKeyActionEvent(DummyClose);
		}

		protected virtual void Close( MessageBoxConst.MsgBoxResult _result )
		{
			if ( this.OnResult != null )
			{
				// The callback runs before destruction and receives the dialog as sender, so
				// subclass fields such as a chosen server key are still readable.
				OnResult( this, _result );
			}

			// Destroy takes effect at the end of the frame, so code after Close in the same
			// listener, like the sound calls, still runs.
			Destroy( this.gameObject );
			SceneManager.Instance.RemoveBackKeyActionEvent();
		}

		private void DummyClose()
		{
		}

		/// <summary>
		/// The prefab's single button becomes the cancel-side choice, and CreateButton clones it
		/// for each further choice, so the clones follow it in the parent's layout. Each listener
		/// calls Close with a fixed result; for example YES_NO_CANCEL gives cancel → CANCEL, no →
		/// NO and a button labelled ok → YES. A value with no case keeps the prefab label and adds
		/// no listener.
		/// </summary>
		private void SetButtons( MessageBoxConst.MsgBoxButton _buttons, Dictionary<string, object> _params )
		{
			GameObject button = this.button.gameObject;

			ToggleDisableButton    toggle = null;

			switch ( _buttons )
			{
				case MessageBoxConst.MsgBoxButton.OK:
					button.GetComponentInChildren<Text>().text = GetSystemText( "ok" );
					button.GetComponent<Button>().onClick.AddListener(
						() =>
						{
							this.Close( MessageBoxConst.MsgBoxResult.OK );
							SoundPlayer.Instance.PlayButtonOK();
						} );
					break;
				case MessageBoxConst.MsgBoxButton.OK_CANCEL:
					button.GetComponentInChildren<Text>().text = GetSystemText( "cancel" );
					button.GetComponent<Button>().onClick.AddListener(
						() =>
						{
							this.Close( MessageBoxConst.MsgBoxResult.CANCEL );
							SoundPlayer.Instance.PlayButtonCancel();
						} );
					// The clone is made after the original received its listener; listeners added
					// with AddListener at runtime are not serialized, so the clone carries only
					// the one added in CreateButton.
					this.CreateButton( button, GetSystemText( "ok" ),
						() =>
						{
							this.Close( MessageBoxConst.MsgBoxResult.OK );
							SoundPlayer.Instance.PlayButtonOK();
						} );
					// SetActive(false) is called only when the original button has a
					// ToggleDisableButton; the NOW_LATER and RETURN_RETIRE cases skip this step.
					toggle = button.GetComponent<ToggleDisableButton>();

					if ( toggle != null )
					{
						toggle.SetActive( false );
					}

					break;
				case MessageBoxConst.MsgBoxButton.YES_NO:
					button.GetComponentInChildren<Text>().text = GetSystemText( "no" );
					button.GetComponent<Button>().onClick.AddListener(
						() =>
						{
							this.Close( MessageBoxConst.MsgBoxResult.NO );
							SoundPlayer.Instance.PlayButtonCancel();
						} );
					this.CreateButton( button, GetSystemText( "yes" ),
						() =>
						{
							this.Close( MessageBoxConst.MsgBoxResult.YES );
							SoundPlayer.Instance.PlayButtonOK();
						} );
					toggle = button.GetComponent<ToggleDisableButton>();

					if ( toggle != null )
					{
						toggle.SetActive( false );
					}

					break;
				case MessageBoxConst.MsgBoxButton.YES_NO_CANCEL:
					button.GetComponentInChildren<Text>().text = GetSystemText( "cancel" );
					button.GetComponent<Button>().onClick.AddListener(
						() =>
						{
							this.Close( MessageBoxConst.MsgBoxResult.CANCEL );
							SoundPlayer.Instance.PlayButtonCancel();
						} );
					this.CreateButton( button, GetSystemText( "no" ),
						() =>
						{
							this.Close( MessageBoxConst.MsgBoxResult.NO );
							SoundPlayer.Instance.PlayButtonCancel();
						} );
					this.CreateButton( button, GetSystemText( "ok" ),
						() =>
						{
							this.Close( MessageBoxConst.MsgBoxResult.YES );
							SoundPlayer.Instance.PlayButtonOK();
						} );
					toggle = button.GetComponent<ToggleDisableButton>();

					if ( toggle != null )
					{
						toggle.SetActive( false );
					}

					break;
				case MessageBoxConst.MsgBoxButton.JUMP_TO_QUEST:
					button.GetComponentInChildren<Text>().text = GetSystemText( "cancel" );
					button.GetComponent<Button>().onClick.AddListener(
						() =>
						{
							this.Close( MessageBoxConst.MsgBoxResult.CANCEL );
							SoundPlayer.Instance.PlayButtonCancel();
						} );
					// This label is read with t directly, without GetSystemText's fallback chain.
					this.CreateButton( button, I18n.Instance.t( "btn_quest_map" ),
						() =>
						{
							this.Close( MessageBoxConst.MsgBoxResult.OK );
							SoundPlayer.Instance.PlayButtonOK();
							SceneManager.Instance.LoadScene( SceneManager.SceneId.QUEST_MAP );
						} );
					toggle = button.GetComponent<ToggleDisableButton>();

					if ( toggle != null )
					{
						toggle.SetActive( false );
					}

					break;
				case MessageBoxConst.MsgBoxButton.JUMP_TO_GEM_SHOP:
					button.GetComponentInChildren<Text>().text = GetSystemText( "cancel" );
					button.GetComponent<Button>().onClick.AddListener(
						() =>
						{
							this.Close( MessageBoxConst.MsgBoxResult.CANCEL );
							SoundPlayer.Instance.PlayButtonCancel();
						} );
					this.CreateButton( button, I18n.Instance.t( "buy" ),
						() =>
						{
							this.Close( MessageBoxConst.MsgBoxResult.OK );
							SoundPlayer.Instance.PlayButtonOK();

							if ( GlobalPlayerHeader.Instance != null )
							{
								SceneManager.Instance.LoadScene( SceneManager.SceneId.QUEST_MAP );
							}
						} );
					toggle = button.GetComponent<ToggleDisableButton>();

					if ( toggle != null )
					{
						toggle.SetActive( false );
					}

					break;
				case MessageBoxConst.MsgBoxButton.JUMP_TO_SHOP:
					button.GetComponentInChildren<Text>().text = GetSystemText( "cancel" );
					button.GetComponent<Button>().onClick.AddListener(
						() =>
						{
							this.Close( MessageBoxConst.MsgBoxResult.CANCEL );
							SoundPlayer.Instance.PlayButtonCancel();
						} );
					this.CreateButton( button, I18n.Instance.t( "btn_shop" ),
						() =>
						{
							this.Close( MessageBoxConst.MsgBoxResult.OK );
							SoundPlayer.Instance.PlayButtonOK();

							// shop_id defaults to 0 when absent; a present value goes through
							// ToInt before being passed to the shop scene.
							var shopId = _params.ContainsKey("shop_id") ? _params["shop_id"].ToInt() : 0;

							SceneManager.Instance.LoadScene( SceneManager.SceneId.SHOP, shopId );
						} );
					toggle = button.GetComponent<ToggleDisableButton>();

					if ( toggle != null )
					{
						toggle.SetActive( false );
					}

					break;

				case MessageBoxConst.MsgBoxButton.NOW_LATER:
					button.GetComponentInChildren<Text>().text = GetSystemText( "later" );
					button.GetComponent<Button>().onClick.AddListener(
						() =>
						{
							this.Close( MessageBoxConst.MsgBoxResult.CANCEL );
							SoundPlayer.Instance.PlayButtonCancel();
						} );
					this.CreateButton( button, GetSystemText( "now" ),
						() =>
						{
							this.Close( MessageBoxConst.MsgBoxResult.OK );
							SoundPlayer.Instance.PlayButtonOK();
						} );
					break;

				case MessageBoxConst.MsgBoxButton.RETRY_TITLE:
					button.GetComponentInChildren<Text>().text = GetSystemText( "back_title" );
					button.GetComponent<Button>().onClick.AddListener(
						() =>
						{
							this.Close( MessageBoxConst.MsgBoxResult.CANCEL );
							SoundPlayer.Instance.PlayButtonCancel();
						} );
					this.CreateButton( button, GetSystemText( "reconnection" ),
						() =>
						{
							this.Close( MessageBoxConst.MsgBoxResult.RETRY );
							SoundPlayer.Instance.PlayButtonOK();
						} );
					toggle = button.GetComponent<ToggleDisableButton>();

					if ( toggle != null )
					{
						toggle.SetActive( false );
					}

					break;

				case MessageBoxConst.MsgBoxButton.RETURN_RETIRE:
					button.GetComponentInChildren<Text>().text = GetSystemText( "giveup" );
					button.GetComponent<Button>().onClick.AddListener(
						() =>
						{
							this.Close( MessageBoxConst.MsgBoxResult.CANCEL );
							SoundPlayer.Instance.PlayButtonCancel();
						} );
					this.CreateButton( button, GetSystemText( "return" ),
						() =>
						{
							this.Close( MessageBoxConst.MsgBoxResult.RETRY );
							SoundPlayer.Instance.PlayButtonOK();
						} );
					break;
			}
		}

		/// <summary>
		/// Looks the lowercase key up in main if that table is loaded, else in error when that
		/// table holds the key, else in start. When main hands back the key itself, the original
		/// argument is returned instead; for example "OK" giving back "ok" returns "OK".
		/// </summary>
		private string GetSystemText( string _text )
		{
			string txt = _text;
			string textKey = _text.ToLower();

			if ( I18n.Instance.IsLoaded( "main" ) )
			{
				txt = I18n.Instance.t( textKey );

				if ( txt == textKey )
				{
					txt = _text;
				}
			}
			else if( I18n.Instance.IsLoaded("error") && I18n.Instance.ContainsKey(textKey, "error") )
			{
				txt = I18n.Instance.t(textKey, "error");
			}
			else
			{
				txt = GetStartText( textKey );
			}

			return txt;
		}

		private string GetStartText( string _text )
		{
			string txt = _text;

			// The start table is loaded on demand the first time it is needed, so the last step of
			// the fallback chain works before any other table is loaded.
			if ( !I18n.Instance.IsLoaded( "start" ) )
			{
				I18n.Instance.LoadFromResourcesFolder( "start" );
			}

			string textKey = _text.ToLower();

			txt = I18n.Instance.t( textKey, "start" );

			if ( txt == textKey )
			{
				txt = _text;
			}

			return txt;
		}

		private GameObject CreateButton( GameObject _closeButton, string _label, UnityEngine.Events.UnityAction _target )
		{
			GameObject go = GameObject.Instantiate( _closeButton );
			// Shares the original's parent with worldPositionStays false, so a layout group there
			// places the clone beside the original.
			go.transform.SetParent( _closeButton.transform.parent, false );

			go.GetComponentInChildren<Text>().text = _label;
			go.GetComponent<Button>().onClick.AddListener( _target );
			return go;
		}

		protected void SetTitle( string _title, int _width, int _height )
		{
			if ( panel != null )
			{
				// Width and height are written to sizeDelta, so they are the panel's exact size
				// only where its anchors do not stretch.
				panel.GetComponent<RectTransform>().sizeDelta = new Vector2( _width, _height );
			}

			if ( title != null )
			{
				// A null or empty title destroys the title text and nulls the field, so later
				// calls skip the title entirely.
				if ( !string.IsNullOrEmpty( _title ) )
				{
					title.text = _title;
				}
				else
				{
					Destroy( title.gameObject );
					title = null;
				}
			}
		}
	}
}
