/*
 * A UI Text whose colour comes from a fixed palette keyed by the COLORS style. The style set in
 * the inspector is applied in Awake, and SetColor changes it at run time. A style with no palette
 * entry, as NONE, leaves the colour untouched.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
	/// <summary>
	/// A Text that takes its colour from the game's named text styles.
	/// </summary>
	public class StyledText : Text
	{
		public enum COLORS
		{
			NONE,
			NORMAL,
			STYLE_A,
			STYLE_C,
			STYLE_E,
			STYLE_F,
			STYLE_UP,
			STYLE_DOWN,
			RED,
			NAVY,
			GUILD_RED,
			GUILD_BLUE,
			GUILD_YELLOW,
			DEVELOPER,
			BREAK_LOG,
		}

		/// <summary>
		/// Has an entry for every style but NONE; a style added to the enum without an entry acts
		/// like NONE.
		/// </summary>
		private static readonly Dictionary<COLORS, Color> palette = new Dictionary<COLORS, Color>
		{
			{ COLORS.NORMAL, new Color(0.2f, 0.2f, 0.2f, 1f) },
			{ COLORS.STYLE_A, new Color(1f, 1f, 1f, 1f) },
			{ COLORS.STYLE_C, new Color(0.27f, 0.22f, 0.16f, 1f) },
			{ COLORS.STYLE_E, new Color(0.55f, 0.53f, 0.5f, 1f) },
			{ COLORS.STYLE_F, new Color(0.85f, 0.15f, 0.15f, 1f) },
			{ COLORS.STYLE_UP, new Color(0.2f, 0.6f, 1f, 1f) },
			{ COLORS.STYLE_DOWN, new Color(1f, 0.3f, 0.3f, 1f) },
			{ COLORS.RED, new Color(0.9f, 0.1f, 0.1f, 1f) },
			{ COLORS.NAVY, new Color(0.1f, 0.15f, 0.4f, 1f) },
			{ COLORS.GUILD_RED, new Color(0.85f, 0.25f, 0.2f, 1f) },
			{ COLORS.GUILD_BLUE, new Color(0.2f, 0.45f, 0.85f, 1f) },
			{ COLORS.GUILD_YELLOW, new Color(0.95f, 0.8f, 0.2f, 1f) },
			{ COLORS.DEVELOPER, new Color(0.1f, 0.8f, 0.3f, 1f) },
			{ COLORS.BREAK_LOG, new Color(1f, 0.55f, 0.1f, 1f) },
		};

		[SerializeField]
		private COLORS style = COLORS.NONE;

		protected override void Awake()
		{
			base.Awake();
			// Applies the inspector style, so any colour set in the inspector is overwritten
			// unless the style is NONE.
			this.SetColor(this.style);
		}

		/// <summary>Takes the colour of the style; NONE keeps the current colour.</summary>
		public void SetColor(COLORS _color)
		{
			// The style is stored even when it has no colour, so the field always shows the last
			// one asked for.
			this.style = _color;
			Color c;
			if (palette.TryGetValue(_color, out c))
			{
				this.color = c;
			}
		}
	}
}
