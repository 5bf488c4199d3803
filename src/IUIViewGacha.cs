using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Saga
{
	/// <summary>
	/// What the gacha scene asks of its screen. GachaMain reaches the screen on the UIRoot object
	/// through ExecuteEvents.Execute; GachaUIView answers.
	/// </summary>
	public interface IUIViewGacha : IEventSystemHandler
	{
		/// <summary>
		/// Builds one menu tab per category; the tab of _categoryId (or the first) starts on.
		/// </summary>
		void CreateMenu(List<GachaModel> _models, int? _categoryId = default(int?));

		/// <summary>
		/// Shows the contents of a category when its tab turns on.
		/// </summary>
		void ChangeGachaContents(GachaModel _model, bool _isOn = true, Transform _selectFrame = null);

		/// <summary>
		/// Builds the contents of a category again, for example after its gachas changed.
		/// </summary>
		void CreateUpdateDetailContents(GachaModel _model, Transform _selectFrame = null);

		/// <summary>
		/// Allows or forbids rolling the same gacha again from the result screen.
		/// </summary>
		void EnableRetry(bool _enable);

		/// <summary>
		/// Makes the finish button of the result screen reload the scene.
		/// </summary>
		void PressFinishButtonReloadScene(bool _enable);

		/// <summary>
		/// Plays the result of a roll (the "result" JSON of reply 703).
		/// </summary>
		void OnGachaResult(string _gachaResult);

		/// <summary>
		/// A roll did not happen; the screen returns from its waiting state.
		/// </summary>
		void PlayFailure();
	}
}
