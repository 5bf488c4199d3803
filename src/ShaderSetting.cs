using UnityEngine;

namespace Saga
{
	/// <summary>
	/// Global shader values shared by the stage and character materials: the background fog, the
	/// character ambient light and the colour the background is multiplied by.
	/// </summary>
	public static class ShaderSetting
	{
		public const string BG_FOG_COLOR = "_BGFogColor";
		public const string BG_FOG_START = "_BGFogStart";
		public const string BG_FOG_END = "_BGFogEnd";
		public const string BG_FOG_WEIGHT = "_BGFogWeight";
		public const string CHARA_AMBIENT = "_CharaAmbient";
		public const string BG_MUL_COLOR = "_BGMulColor";

		public static Color fogColor { get; private set; }
		public static float fogStart { get; private set; }
		public static float fogEnd { get; private set; }
		public static float fogWeight { get; private set; }
		public static Color ambient { get; private set; }
		public static Color bgMulColor { get; private set; }

		/// <summary>Back to no fog, white ambient light and an unchanged background.</summary>
		public static void Initialize()
		{
			SetBackGroundFog(Color.black, 0f, 0f, 0f);
			SetAmbient(Color.white);
			SetBGMulColor(Color.white);
		}

		public static void SetBackGroundFog(Color _color, float _start, float _end, float _weight)
		{
			fogColor = _color;
			fogStart = _start;
			fogEnd = _end;
			fogWeight = _weight;
			Shader.SetGlobalColor(BG_FOG_COLOR, _color);
			Shader.SetGlobalFloat(BG_FOG_START, _start);
			Shader.SetGlobalFloat(BG_FOG_END, _end);
			Shader.SetGlobalFloat(BG_FOG_WEIGHT, _weight);
		}

		public static void SetAmbient(Color _color)
		{
			ambient = _color;
			Shader.SetGlobalColor(CHARA_AMBIENT, _color);
		}

		public static void SetBGMulColor(Color _color)
		{
			bgMulColor = _color;
			Shader.SetGlobalColor(BG_MUL_COLOR, _color);
		}
	}
}
