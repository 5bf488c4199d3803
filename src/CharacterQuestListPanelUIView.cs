/*
 * Fills one character quest panel with the character's name, the held evolution item count against
 * the amount needed, a gauge scaled to that ratio, the item icon, a character icon shown grey when
 * the character is not owned, and a NEW marker. Tapping the panel plays the OK sound and asks
 * QuestMapMain to open that character's quests.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
	/// <summary>キャラクタークエストパネルのUI管理クラス</summary>
	public class CharacterQuestListPanelUIView : MonoBehaviour
	{
		[SerializeField] private QuestMapMain main = null;	// クエストマップメイン
		[SerializeField] private Text textCharacterName = null;		// キャラクター名ラベル
		[SerializeField] private Text textAmount = null;			// アイテム数量ラベル
		[SerializeField] private Transform trnIcon = null;			// キャラクターアイコンのTransform
		[SerializeField] private Transform trnIconSoul = null;		// 魂アイコンのTransform
		[SerializeField] private RectTransform rectGauge = null;	// ゲージのRectTransform
		[SerializeField] private GameObject goNew = null;			// NEW表示用
		
		private CharacterRawIcon icon;				// キャラクターアイコン
		public Character character;	// キャラクター

		// ビューの初期化
		public void Initialize(Character _character, bool _new = false)
		{
			character = _character;
			
			textCharacterName.text = character.characterName;
			
			int need = character.GetNeedEvolutionItemAmount();
			Item item = GameManager.Instance.itemHolder.Get(Character.GetEvolutionItemId(character.characterId));
			int amount = item.amount;
			// When need is 0 or less, the label shows a dash; for example, 3 held gives "3/-".
			textAmount.text = string.Format("{0}/{1}", amount, need > 0 ? need.ToString() : "-");
			
			ItemIcon soulIcon = ItemHelper.CreateIcon(item, ItemIcon.DefineParts.NONE, false);
			soulIcon.transform.SetParent(trnIconSoul, false);
			
			// The current width is read as the full length, so each later Initialize scales from
			// the already scaled width. Width is full × min(amount/need, 1): 6 of 10 gives 60%, 15
			// of 10 is capped at 100%, and need ≤ 0 fills the gauge.
			float wholeSize = rectGauge.sizeDelta.x;
			rectGauge.sizeDelta = need > 0 ? new Vector2(wholeSize * Math.Min((float)amount / (float)need, 1.0f), rectGauge.sizeDelta.y) : new Vector2(wholeSize * 1.0f, rectGauge.sizeDelta.y);
			
			// キャラクターアイコン表示
			CharacterRawIcon icon = CharacterHelper.CreateIcon(character, CharacterRawIcon.DefineParts.BASIC_ICON);
			icon.SetIconColor((_character.Has) ? CharacterRawIcon.IconColors.NORMAL : CharacterRawIcon.IconColors.GRAY, true);
			icon.transform.SetParent(trnIcon, false);

			goNew.SetActive(_new);
		}
		
		// New表示
		public void SetNew(bool _new)
		{
			goNew.SetActive(_new);
		}
		
		// タップ時の処理
		public void OnTap()
		{
			SoundPlayer.Instance.PlayButtonOK();
			main.ShowCharacterQuest(character);
		}
	}
}
