/*
 * Turns pointer events into click and long-press callbacks for icons. A press starts a timer that
 * Update advances each frame, firing longPressedAction once after 0.6 seconds. A release fires
 * clickAction only if no long press ran and the pointer neither dragged nor left the icon.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Saga
{
public class IconBase : MonoBehaviour
	, IPointerDownHandler
	, IPointerExitHandler
	, IPointerUpHandler
{
	protected bool isPressed = false;
	protected float longPressTimer;
	protected bool longPressExcuted = false;
	protected bool enableClick = true;
	public UnityAction longPressedAction;
	public UnityAction clickAction;


	public void OnPointerDown(PointerEventData eventData)
	{
		longPressTimer = 0;
		longPressExcuted = false;

		ChangePressedState(true);
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		// ドラックでない・長押しでない・SetClickActionで設定されたActionがnullでない・クリックが有効である
		if(isPressed && !eventData.dragging && !longPressExcuted && clickAction != null && enableClick)
		{
			clickAction();
		}

		ChangePressedState(false);
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		ChangePressedState(false);
	}

	


	private void Update()
	{
		// With no long-press action the timer never runs, so a held press still ends in a click.
		if(!isPressed || longPressedAction == null || longPressExcuted) return;
		
		longPressTimer += Time.deltaTime;
		if(0.6f <= longPressTimer)
		{
			if(longPressedAction != null)
				longPressedAction();
			
			longPressExcuted = true;
		}
	}
	


	/// <summary>
	/// ピックアップ状態変更
	/// </summary>
	private void ChangePressedState(bool _isPressed)
	{
		/// 現在の状態と変化がなければ処理を行わない
		if(_isPressed == isPressed) return;
		
		isPressed = _isPressed;
	}
}
}
