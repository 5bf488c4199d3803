/*
 * Forwards the unit-list filter buttons to every registered filterable list and adjusts the scroll
 * area's layout to match. Each Show method plays the OK sound once the party formation reports it
 * is initialized, then calls the lists in the order they were registered. It reports through
 * mercenaryCallback whether the mercenary area is shown. It then either restores the scroll area's
 * recorded layout or applies the mercenary offset. AddFilter must run before any Show method,
 * because it finds the scroll area and records the baseline values used afterwards.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Events;
using Constants;

namespace Saga
{
	public class UIScrollUnitContainer : MonoBehaviour, IUIUnitsListFilterable
	{
		private List<IUIUnitsListFilterable> filterable = new List<IUIUnitsListFilterable>();
		[SerializeField] private RectTransform scrollContents;
		[SerializeField] PartyFormation partyFormation;

		private Transform scrollUnitArea;
		private float localPositionY;
		private float anchoredPositionY;
		private float sizeDeltaY;
		public UnityAction<bool> mercenaryCallback;
		public UIScrollUnitContainer()
		{
		}

		/// <summary>
		/// Each call finds ScrollUnitArea again and re-reads its local y, anchored y and height as
		/// the baseline, so call it while the default non-mercenary layout is in place. If the
		/// child is missing, Find returns null and the next line throws.
		/// </summary>
		public void AddFilter(IUIUnitsListFilterable _filterable)
		{
			filterable.Add(_filterable);

			scrollUnitArea = transform.Find("ScrollUnitArea");
			scrollUnitArea.GetComponent<ScrollRect>().content = scrollContents;
			var scrollUnitAreaRectTrans = scrollUnitArea.transform as RectTransform;
			localPositionY = scrollUnitArea.localPosition.y;
			anchoredPositionY = scrollUnitAreaRectTrans.anchoredPosition.y;
			sizeDeltaY = scrollUnitAreaRectTrans.sizeDelta.y;
		}

		public void ShowAllUnits()
		{
			if (partyFormation != null && partyFormation.IsInitialized) {
				SoundPlayer.Instance.PlayButtonOK ();
			}

			foreach (IUIUnitsListFilterable t in filterable)
			{
				t.ShowAllUnits();
			}
			if (mercenaryCallback != null) {
				mercenaryCallback (false);
			}
			ShowCharacter ();
		}

		public void ShowFrontUnits()
		{
			if (partyFormation != null && partyFormation.IsInitialized) {
				SoundPlayer.Instance.PlayButtonOK ();
			}

			foreach (IUIUnitsListFilterable t in filterable)
			{
				t.ShowFrontUnits();
			}
			if (mercenaryCallback != null) {
				mercenaryCallback (false);
			}
			ShowCharacter ();
		}

		public void ShowMagicUnits()
		{
			if (partyFormation != null && partyFormation.IsInitialized) {
				SoundPlayer.Instance.PlayButtonOK ();
			}

			foreach (IUIUnitsListFilterable t in filterable)
			{
				t.ShowMagicUnits();
			}
			if (mercenaryCallback != null) {
				mercenaryCallback (false);
			}
			ShowCharacter ();
		}

		public void ShowRearUnits()
		{
			if (partyFormation != null && partyFormation.IsInitialized) {
				SoundPlayer.Instance.PlayButtonOK ();
			}

			foreach (IUIUnitsListFilterable t in filterable)
			{
				t.ShowRearUnits();
			}
			if (mercenaryCallback != null) {
				mercenaryCallback (false);
			}
			ShowCharacter ();
		}

		public void ShowMercenaryArea()
		{
			if (partyFormation != null && partyFormation.IsInitialized) {
				SoundPlayer.Instance.PlayButtonOK ();
			}

			foreach (IUIUnitsListFilterable t in filterable)
			{
				t.ShowMercenaryArea();
			}

			if (mercenaryCallback != null) {
				mercenaryCallback (true);
			}

			ShowMercenary ();
		}

		/// <summary>
		/// Offsets the layout from the baseline by 15 units. For example, a baseline local y of
		/// 100, anchored y of 0 and height of 500 are written as 115, -15 and 485.
		/// </summary>
		private void ShowMercenary() {
			var scrollUnitAreaRectTrans = scrollUnitArea.transform as RectTransform;
			scrollUnitArea.localPosition = new Vector3 (scrollUnitArea.localPosition.x, localPositionY + 15f, scrollUnitArea.localPosition.z);
			scrollUnitAreaRectTrans.anchoredPosition = new Vector2 (scrollUnitAreaRectTrans.anchoredPosition.x, anchoredPositionY - 15f);
			scrollUnitAreaRectTrans.sizeDelta = new Vector2 (scrollUnitAreaRectTrans.sizeDelta.x, sizeDeltaY - 15f);
		}

		/// <summary>
		/// Writes the baseline values back, which undoes ShowMercenary however many times it ran,
		/// since both methods work from the stored values and not the current ones.
		/// </summary>
		private void ShowCharacter() {
			var scrollUnitAreaRectTrans = scrollUnitArea.transform as RectTransform;
			scrollUnitArea.localPosition = new Vector3 (scrollUnitArea.localPosition.x, localPositionY, scrollUnitArea.localPosition.z);
			scrollUnitAreaRectTrans.anchoredPosition = new Vector2 (scrollUnitAreaRectTrans.anchoredPosition.x, anchoredPositionY);
			scrollUnitAreaRectTrans.sizeDelta = new Vector2 (scrollUnitAreaRectTrans.sizeDelta.x, sizeDeltaY);
		}
	}
}
