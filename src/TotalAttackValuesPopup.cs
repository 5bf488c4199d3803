using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
	/// <summary>
	/// Battle data popup of the result screen: the damage each character dealt, ranked per side,
	/// with each side's total. In the arena the enemy side is headed with the rival's name.
	/// </summary>
	public class TotalAttackValuesPopup : MonoBehaviour
	{
		[SerializeField]
		private Transform playerContents;
		[SerializeField]
		private Transform enemyContents;
		[SerializeField]
		private Text playerTotalText;
		[SerializeField]
		private Text enemyTotalText;
		[SerializeField]
		private Text rivalNameText;
		[SerializeField]
		private Button closeButton;

		private void Awake()
		{
			this.closeButton.onClick.AddListener(this.Close);
		}

		/// <summary>
		/// Shows the rival's name over the enemy side.
		/// </summary>
		public void SetRivalPlayerName(string _name)
		{
			this.rivalNameText.text = _name;
			this.rivalNameText.gameObject.SetActive(!string.IsNullOrEmpty(_name));
		}

		/// <summary>
		/// Builds both rankings from the damage totals. With _isAvoidSameMvp equal totals are split
		/// so that the top of the player ranking is one character; the ranking is kept for the
		/// result screen's MVP.
		/// </summary>
		public void CreateRanking(BattleModel _model, Dictionary<CharacterConst.PartyType, AttackValuesTotalize> _values, bool _isAvoidSameMvp)
		{
			this.playerTotalText.text = this.CreateRows(_model, _values, CharacterConst.PartyType.PLAYER, this.playerContents, _isAvoidSameMvp).ToString();
			this.enemyTotalText.text = this.CreateRows(_model, _values, CharacterConst.PartyType.ENEMY, this.enemyContents, false).ToString();
			this.gameObject.SetActive(false);
		}

		public void Open()
		{
			this.gameObject.SetActive(true);
			this.transform.SetAsLastSibling();
		}

		public void Close()
		{
			this.gameObject.SetActive(false);
			SoundPlayer.Instance.PlayButtonCancel();
		}

		/// <summary>
		/// One row per character, highest damage first; returns the side's total.
		/// </summary>
		private int CreateRows(BattleModel _model, Dictionary<CharacterConst.PartyType, AttackValuesTotalize> _values, CharacterConst.PartyType _partyType, Transform _contents, bool _isAvoidSameMvp)
		{
			foreach (Transform child in _contents)
			{
				Destroy(child.gameObject);
			}

			int total = 0;
			if (_values == null || !_values.ContainsKey(_partyType))
			{
				return total;
			}

			List<AttackValuesTotalize.AttackValueParams> ranking = _values[_partyType].GetForRanking(false, _isAvoidSameMvp);
			for (int i = 0; i < ranking.Count; i++)
			{
				AttackValuesTotalize.AttackValueParams param = ranking[i];
				total += param.value;

				string name = param.characterId.ToString();
				Actor actor = _model.FindActor(param.actorId);
				CharacterBaseModel characterModel = actor != null ? actor.model as CharacterBaseModel : null;
				if (characterModel != null && characterModel.info != null)
				{
					name = characterModel.info.characterName;
				}

				GameObject row = new GameObject(string.Format("Rank{0}", i + 1));
				row.transform.SetParent(_contents, false);
				Text text = row.AddComponent<Text>();
				text.text = string.Format("{0}. {1} {2}", i + 1, name, param.value);
			}
			return total;
		}
	}
}
