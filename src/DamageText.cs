using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
	/// <summary>
	/// A pooled damage number: the value (with its font's sign glyphs) coloured by element, and a
	/// label for a dodge, miss, invalid hit or for the bonus of the hit. The prefab's own
	/// animation plays when the pool switches it on.
	/// </summary>
	public class DamageText : MonoBehaviour
	{
		[SerializeField]
		private Text valueText;
		[SerializeField]
		private Text labelText;

		public void SetPosition(Vector3 _position)
		{
			this.transform.position = _position;
		}

		/// <summary>
		/// Shows a damage value; the label names the bonus of the hit (critical, mirror, element or
		/// damage change), if any.
		/// </summary>
		public void ShowDamageText(string _text, BattleConst.DamageTextType _textType, BattleConst.Element _element, BattleConst.Bonus _bonus, BattleConst.COUNTER _counter)
		{
			this.valueText.gameObject.SetActive(true);
			this.valueText.text = _text;
			this.valueText.color = GetElementColor(_element);

			string label = string.Empty;
			if (_counter == BattleConst.COUNTER.ENEMY_MIRROR || _counter == BattleConst.COUNTER.ALLY_MIRRLE || BattleConst.IsBonusMirror(_bonus))
			{
				label = BattleConst.Bonus.MIRROR.ToString();
			}
			else if (BattleConst.IsBonusCritical(_bonus))
			{
				label = BattleConst.Bonus.CRITICAL.ToString();
			}
			else if (BattleConst.IsBonusElementWeak(_bonus))
			{
				label = BattleConst.Bonus.ELEMENT_WEAK.ToString();
			}
			else if (BattleConst.IsBonusElementStrong(_bonus))
			{
				label = BattleConst.Bonus.ELEMENT_STRONG.ToString();
			}
			else if (BattleConst.IsBonusDamageUp(_bonus))
			{
				label = BattleConst.Bonus.DAMAGE_UP.ToString();
			}
			else if (BattleConst.IsBonusDamageDown(_bonus))
			{
				label = BattleConst.Bonus.DAMAGE_DOWN.ToString();
			}
			this.SetLabel(label);
		}

		/// <summary>
		/// Shows a healed amount.
		/// </summary>
		public void ShowHeal(string _text)
		{
			this.valueText.gameObject.SetActive(true);
			this.valueText.text = _text;
			this.valueText.color = Color.green;
			this.SetLabel(string.Empty);
		}

		/// <summary>
		/// Shows only the label of a hit without a value: dodge, miss or invalid.
		/// </summary>
		public void ShowText(BattleConst.DamageTextType _textType)
		{
			this.valueText.text = string.Empty;
			this.valueText.gameObject.SetActive(false);
			this.SetLabel(_textType.ToString());
		}

		private void SetLabel(string _label)
		{
			this.labelText.text = _label;
			this.labelText.gameObject.SetActive(!string.IsNullOrEmpty(_label));
		}

		private static Color GetElementColor(BattleConst.Element _element)
		{
			switch (_element)
			{
				case BattleConst.Element.FIRE:	return new Color(1f, 0.35f, 0.2f);
				case BattleConst.Element.WATER:	return new Color(0.3f, 0.6f, 1f);
				case BattleConst.Element.EARTH:	return new Color(0.85f, 0.65f, 0.3f);
				case BattleConst.Element.LIGHT:	return new Color(1f, 0.95f, 0.5f);
				case BattleConst.Element.DARK:	return new Color(0.7f, 0.4f, 1f);
				default:						return Color.white;
			}
		}
	}
}
