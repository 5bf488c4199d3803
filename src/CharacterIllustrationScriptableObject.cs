/*
 * Asset that only stores a Vector2 position and a background image path.
 */
using UnityEngine;

namespace Saga
{
	public class CharacterIllustrationScriptableObject : ScriptableObject
	{
		public Vector2 position;
		public string backgroundImagePath;
	}
}
