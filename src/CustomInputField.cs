/*
 * An InputField that deletes UTF-16 surrogate pairs, such as most emoji, from the on-screen
 * keyboard text every LateUpdate and on deselect, before the base class handles it.
 */
using UnityEngine;
using System;
using System.Text.RegularExpressions;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Saga {
	public class CustomInputField : InputField {
		public static string REGEX_PATTERN = @"[\uD800-\uDBFF][\uDC00-\uDFFF]";

		public Action beginDeselect = null;

		private string initialText = string.Empty;

		public override void OnSelect (BaseEventData eventData)
		{
			initialText = text;

			base.OnSelect (eventData);
		}
		
		protected override void LateUpdate() {
			ReplaceText ();

			base.LateUpdate ();
		}

		public override void OnDeselect (BaseEventData eventData)
		{
			// The callback fires before the final stripping and the base deselect handling.
			if (beginDeselect != null)
				beginDeselect ();

			ReplaceText ();

			base.OnDeselect (eventData);
		}

		private void ReplaceText() {
			if(m_Keyboard != null && Regex.IsMatch(m_Keyboard.text, REGEX_PATTERN)) {
				m_Keyboard.text = Regex.Replace(m_Keyboard.text, REGEX_PATTERN, string.Empty);
			}
		}
	}
}
