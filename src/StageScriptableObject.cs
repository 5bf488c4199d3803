using UnityEngine;

namespace Saga
{
	/// <summary>
	/// Stage data: the asset paths of its skybox, background, field pieces and effects, its fog,
	/// the character ambient colour and the main light position.
	/// </summary>
	public class StageScriptableObject : ScriptableObject
	{
		public string skyBoxPath;
		public string backGround;
		public string[] fieldPath = new string[0];
		public string[] effects = new string[0];

		public Color fogColor = Color.white;
		public float fogStart;
		public float fogEnd;
		public float fogWeight;

		public Color charAmbient = Color.white;
		public Vector3 lightPosition;
	}
}
