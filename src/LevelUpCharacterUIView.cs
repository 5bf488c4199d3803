using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

namespace Saga
{
	/// <summary>
	/// Shows, one after another, the characters that gained levels, with their level and stats
	/// before and after. The stats before are snapshots taken with AddCharactersParamBeforeResult
	/// before the request that gives the exp, and kept until Finalized.
	/// </summary>
	public class LevelUpCharacterUIView : MonoBehaviour
	{
		/// <summary>
		/// Seconds each character is shown unless the player taps on.
		/// </summary>
		private const float SHOW_SECONDS = 1.5f;

		/// <summary>
		/// Snapshots by character id.
		/// </summary>
		private static Dictionary<int, CharacterParameterBeforeLevelUp> charactersParamBeforeResult = new Dictionary<int, CharacterParameterBeforeLevelUp>();

		[SerializeField] private Transform iconRoot;
		[SerializeField] private Text textName;
		[SerializeField] private Text textLevelBefore;
		[SerializeField] private Text textLevelAfter;
		[SerializeField] private Text textParameterNames;
		[SerializeField] private Text textParameterBefore;
		[SerializeField] private Text textParameterAfter;

		private List<int> levelUpCharacterIds = new List<int>();
		private bool isFinished = true;
		private bool isSkipped;
		private GameObject currentIcon;

		/// <summary>
		/// Takes the snapshot of _character before its exp changes. A later snapshot of the same
		/// character replaces the earlier one.
		/// </summary>
		public static void AddCharactersParamBeforeResult(Character _character)
		{
			if (_character == null)
			{
				return;
			}
			charactersParamBeforeResult[_character.characterId] = new CharacterParameterBeforeLevelUp(_character);
		}

		/// <summary>
		/// Same as above for the held character _characterId.
		/// </summary>
		public static void AddCharactersParamBeforeResult(int _characterId)
		{
			AddCharactersParamBeforeResult(GameManager.Instance.charactersHolder.Get(_characterId));
		}

		/// <summary>
		/// The snapshot of _characterId; without one, the character as it is now.
		/// </summary>
		public static CharacterParameterBeforeLevelUp GetCharacterBeforeResult(int _characterId)
		{
			CharacterParameterBeforeLevelUp result;
			if (charactersParamBeforeResult.TryGetValue(_characterId, out result))
			{
				return result;
			}
			Character character = GameManager.Instance.charactersHolder.Get(_characterId, false);
			return (character != null) ? new CharacterParameterBeforeLevelUp(character) : new CharacterParameterBeforeLevelUp();
		}

		/// <summary>
		/// Drops every snapshot.
		/// </summary>
		public static void Finalized()
		{
			charactersParamBeforeResult.Clear();
		}

		/// <summary>
		/// Empties the list of characters to show.
		/// </summary>
		public void Initialize()
		{
			this.StopAllCoroutines();
			this.levelUpCharacterIds.Clear();
			this.isFinished = true;
			this.ClearIcon();
		}

		public void AddLevelUpCharacterId(int _characterId)
		{
			if (!this.levelUpCharacterIds.Contains(_characterId))
			{
				this.levelUpCharacterIds.Add(_characterId);
			}
		}

		/// <summary>
		/// Shows each added character in turn; IsFinished turns true after the last one.
		/// </summary>
		public void StartAnimation()
		{
			this.isFinished = false;
			this.StartCoroutine(this.AnimationCoroutine());
		}

		public bool IsFinished()
		{
			return this.isFinished;
		}

		/// <summary>
		/// Tap: moves on to the next character.
		/// </summary>
		public void OnTap()
		{
			this.isSkipped = true;
		}

		private IEnumerator AnimationCoroutine()
		{
			for (int i = 0; i < this.levelUpCharacterIds.Count; i++)
			{
				Character character = GameManager.Instance.charactersHolder.Get(this.levelUpCharacterIds[i]);
				if (character == null)
				{
					continue;
				}
				this.Show(character, GetCharacterBeforeResult(character.characterId));
				SoundPlayer.Instance.PlaySE(SoundPlayer.SE.LEVELUP_SE01);

				this.isSkipped = false;
				float time = 0f;
				while (!this.isSkipped && time < SHOW_SECONDS)
				{
					time += Time.deltaTime;
					yield return null;
				}
			}

			this.ClearIcon();
			this.levelUpCharacterIds.Clear();
			this.isFinished = true;
		}

		private void Show(Character _character, CharacterParameterBeforeLevelUp _before)
		{
			this.ClearIcon();
			CharacterRawIcon icon = CharacterHelper.CreateIcon(_character, CharacterRawIcon.DefineParts.BASIC_ICON);
			icon.transform.SetParent(this.iconRoot, false);
			this.currentIcon = icon.gameObject;

			string levelFormat = I18n.Instance.t("lv_with_param", string.Empty);
			this.textName.text = _character.characterName;
			this.textLevelBefore.text = levelFormat.Replace("{0}", _before.level.ToString());
			this.textLevelAfter.text = levelFormat.Replace("{0}", _character.level.ToString());

			CharacterParameter after = _character.baseParameter;
			string[] keys = new string[] { "hp", "physical_attack", "magical_attack", "physical_defence", "magical_defence", "agility" };
			string names = string.Empty;
			string befores = string.Empty;
			string afters = string.Empty;
			for (int i = 0; i < keys.Length; i++)
			{
				string separator = (i == 0) ? string.Empty : "\n";
				names += separator + I18n.Instance.t(keys[i], string.Empty);
				befores += separator + _before[keys[i]];
				afters += separator + after[keys[i]];
			}
			this.textParameterNames.text = names;
			this.textParameterBefore.text = befores;
			this.textParameterAfter.text = afters;
		}

		private void ClearIcon()
		{
			if (this.currentIcon != null)
			{
				Destroy(this.currentIcon);
				this.currentIcon = null;
			}
		}
	}
}
