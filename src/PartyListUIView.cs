/*
 * Builds the character and mercenary lists for the formation screen. CharacterListContent sorts
 * its icons, creates each icon's game object and parents them all under one of two scene objects
 * found by name, picked from the first icon's type. The SelectableIcon subclasses assign their
 * character icon and icon object in CreateIconObject. That call must come before Bind,
 * BindLongPressAction, Select or the follow updates, because those use what it assigns. For
 * mercenary icons, CreateList also sets the follow markers and the reward gold text from the game
 * manager's party holder.
 */
namespace Saga
{
	using UnityEngine;
	using UnityEngine.UI;
	using System.Collections.Generic;
	using System.Linq;

	/// <summary>
	/// フォーメーション画面におけるキャラ一覧を管理するクラスです
	/// </summary>
	public class PartyListUIView : MonoBehaviour, IUIViewReceiver
	{
		private void Awake()
		{
		}

		public void EventUpdate()
		{
		}

		/// <summary>
		/// キャラ一覧のコンテンツを表すクラス
		/// </summary>
		public class CharacterListContent<T> : UIUnitsListBase<T> where T : UnitIconBase,new()
        {
			/// <summary>
			/// コンストラクタです
			/// </summary>
			public CharacterListContent(List<Character> _characters) : base(_characters)
            {
			}

			/// <summary>
			/// キャラ一覧のリストを生成する処理です
			/// </summary>
			public override void CreateList()
            {
				// Only the icons are ordered here; their game objects are created further down,
				// after sorting, so the hierarchy order follows the sort.
				var icons = GetIcons();

				// Lists of zero or one icon are left unsorted; otherwise the first icon's type
				// picks the comparer for the whole list.
				if (1 < icons.Count)  // ソート比較
				{
					var typ = icons[0];

					if (typ.GetType() == typeof(CharacterListMercenaryIcon))
					{
						// Mercenaries are ordered by level, star and grade descending, then
						// character id ascending; for levels 30 and 25 the comparer returns 25 -
						// 30 = -5, so the level 30 mercenary comes first.
						icons.Sort((a, b) =>
						{
							Character charAData = a.GetCharacterData();
							Character charBData = b.GetCharacterData();

							// レベルソート
							if (charAData.level != charBData.level) return charBData.level - charAData.level;
							// 星ソート
							if (charAData.star != charBData.star) return charBData.star - charAData.star;
							// グレードソート
							if (charAData.grade != charBData.grade) return charBData.grade - charAData.grade;
							// IDソート
							return charAData.characterId - charBData.characterId;
						}
						);
					}
					else
					{
						// Own characters are ordered by total power descending first, then level,
						// grade and star descending, then character id ascending.
						icons.Sort((a, b) =>
						{
							Character charAData = a.GetCharacterData();
							Character charBData = b.GetCharacterData();

							// トータル戦力ソート
							if (charAData.totalPower != charBData.totalPower) return charBData.totalPower - charAData.totalPower;
							// レベルソート
							if (charAData.level != charBData.level) return charBData.level - charAData.level;
							// グレードソート
							if (charAData.grade != charBData.grade) return charBData.grade - charAData.grade;
							// 星ソート
							if (charAData.star != charBData.star) return charBData.star - charAData.star;
							// IDソート
							return charAData.characterId - charBData.characterId;
						}
						);
					}
				}

				// キャラクター向けスクロールルート
				GameObject unlockScrollRoot = GameObject.Find("UnlockCharacters");

				// 傭兵向けスクロールルート
				GameObject mercenaryScrollRoot = GameObject.Find("MercenaryCharacters");

				// Set only once from the first icon, so every icon in this list goes under the
				// same scroll root.
				GameObject setParentTarget = null;

				foreach (var icon in GetIcons())
				{
					// Typeによる親振り分け
					if (setParentTarget == null)
					{
						setParentTarget = (icon.GetType() == typeof(CharacterListMercenaryIcon)) ? mercenaryScrollRoot : unlockScrollRoot;
					}

					// CreateIconObject assigns the icon and its object, which the follow and gold
					// steps below rely on.
					GameObject objIcon = icon.CreateIconObject();
					objIcon.transform.SetParent(setParentTarget.transform, false);

					// Typeによる所得フィーの対応
					if (icon.GetType() == typeof(CharacterListMercenaryIcon))
					{
						// Follow状態の反映
						OtherPlayer friend = GameManager.Instance.partyHolder.GetMercenaryOwnerPlayer(icon.GetCharacterData().ownerPlayerId);

						// The type check above guarantees this cast succeeds.
						CharacterListMercenaryIcon mercenaryIcon = icon as CharacterListMercenaryIcon;

						// 所有者が見つからなければフォロー表示を隠す
						if (friend != null)
						{
							// Follow and follower flags come from the owner's state as held by the
							// party holder.
							mercenaryIcon.UpdateFollowIcon(friend.state.follow);
							mercenaryIcon.UpdateFollowerIcon(friend.state.follower);
						}
						else
						{
							// With no owner found, both markers are hidden.
							mercenaryIcon.UpdateFollowIcon(false);
							mercenaryIcon.UpdateFollowerIcon(false);
						}

						var chara = mercenaryIcon.GetCharacterIcon().character;

						// The reward is looked up by owner and character id together.
						int rewardGold = GameManager.Instance.partyHolder.GetMercenaryReward(chara.ownerPlayerId, chara.characterId);

						// TxtGold is searched under the mercenary base object, which
						// CreateIconObject made the icon object.
						Text goldText = icon.GetIconObject().transform.Find("TxtGold").GetComponent<Text>();
						goldText.text = "＋" + rewardGold.ToString();
					}
				}
			}

			/// <summary>
			/// 指定したIDのアイコンを返します
			/// </summary>
			public T GetIcon(int _id)
            {
				// Returns the first icon in list order whose character id matches, or null when
				// none does.
				foreach (var icon in GetIcons())
				{
					if (icon.GetCharacterData().characterId == _id)
					{
						return icon;
					}
				}

				return null;
            }

			/// <summary>
			/// 指定したIDとプレイヤーIDのアイコンを返します
			/// </summary>
			public T GetIcon(int _id, int _playerId)
			{
				// Matching the owner as well tells apart entries that share a character id but
				// belong to different players.
				foreach (var icon in GetIcons())
				{
					if (icon.GetCharacterData().characterId == _id &&
						icon.GetCharacterData().ownerPlayerId == _playerId)
					{
						return icon;
					}
				}

				return null;
			}

			/// <summary>
			/// 傭兵用キャラ一覧のキャッシュをクリアする
			/// </summary>
			public void ClearMercenaryList()
			{
				// Destroy only takes effect at the end of the frame, so DetachChildren is what
				// empties the root right away for anything rebuilt in the same frame.
				GameObject scrollRoot = GameObject.Find("MercenaryCharacters");
				foreach(Transform child in scrollRoot.transform)
				{
					UnityEngine.Object.Destroy(child.gameObject);
				}
				scrollRoot.transform.DetachChildren();
			}
        }

		/// <summary>
		/// 選択可能なアイコンのクラス
		/// </summary>
		public abstract class SelectableIcon : UnitIconBase
		{
			/// <summary>
			/// キャラクターアイコンです
			/// </summary>
			protected CharacterIcon icon = null;

			/// <summary>
			/// コンストラクタです
			/// </summary>
			protected SelectableIcon()
			{

			}

			/// <summary>
			/// 選択されているかどうかを表します
			/// </summary>
			public bool isSelected { get; protected set; }

			/// <summary>
			/// アイコンを選択する処理です
			/// </summary>
			public virtual void Select(bool _isSelect)
			{
				// Keeps the flag and the check mark in step; icon must already be created.
				isSelected = _isSelect;
				icon.SetActives(_isSelect, CharacterRawIcon.DefineParts.CHECK_MARK);
			}

			/// <summary>
			/// キャラクターアイコンのクラスを返します
			/// </summary>
			public CharacterIcon GetCharacterIcon()
            {
				return icon;
            }
		}

		/// <summary>
		/// 選択可能なキャラアイコンのクラス
		/// </summary>
		public class CharacterListSimpleIcon : SelectableIcon
		{
			/// <summary>
			/// コンストラクタです
			/// </summary>
			public CharacterListSimpleIcon()
			{
			}

			/// <summary>
			/// アイコンの ゲーム中オブジェクトをセットした後の処理です
			/// </summary>
			public override void Bind(IconBindDelegate _call)
			{
				// The clicked character argument is ignored; the callback always receives this
				// wrapper instead.
				icon.notifyClicked = (chara) =>
				{
					_call(this);
				};
			}

			/// <summary>
			/// 長押しの処理をバインドする
			/// </summary>
			public override void BindLongPressAction(IconBindDelegate _call)
			{
				icon.longPressedAction = (charaIcon) => {
					_call(this);
				};
			}

			/// <summary>
			/// アイコンの ゲーム中オブジェクトを生成する処理です
			/// </summary>
			public override GameObject CreateIconObject()
			{
				// The character icon is built at 1.4 times scale and doubles as the returned
				// object.
				icon = CharacterHelper.CreateIcon(character, CharacterRawIcon.DefineParts.PARTY_FORMATION_ICON, false);
				icon.ChangeScale(1.4f);

				iconObject = icon.gameObject;

				// Runs after icon is assigned, because Select uses it; every new icon starts
				// unchecked.
				this.Select(false);

				return iconObject;
			}

			public override CharacterConst.FormationType GetFormationType()
            {
				return this.character.type;
            }
			/// <summary>
			/// キャラクターアイコンのクラスを返します
			/// </summary>
			public CharacterIcon GetCharacterIcon()
			{
				return icon;
			}
		}

		/// <summary>
		/// 選択可能な傭兵アイコンのクラス
		/// </summary>
		public class CharacterListMercenaryIcon : SelectableIcon
		{
			/// <summary>
			/// コンストラクタです
			/// </summary>
			public CharacterListMercenaryIcon()
			{
			}

			/// <summary>
			/// アイコンの ゲーム中オブジェクトをセットした後の処理です
			/// </summary>
			public override void Bind(IconBindDelegate _call)
			{
				icon.notifyClicked = (chara) =>
				{
					_call(this);
				};
			}

			/// <summary>
			/// 長押しの処理をバインドする
			/// </summary>
			public override void BindLongPressAction(IconBindDelegate _call)
			{
				icon.longPressedAction = (charaIcon) => {
					_call(this);
				};
			}

			/// <summary>
			/// アイコンの ゲーム中オブジェクトを生成する処理です
			/// </summary>
			public override GameObject CreateIconObject()
			{
				icon = CharacterHelper.CreateIcon(character, CharacterRawIcon.DefineParts.PARTY_FORMATION_ICON, false);
				icon.ChangeScale(1.4f);

				// 傭兵用UIの生成
				GameObject mercenaryBase = GameObject.Instantiate(Resources.Load<GameObject>("Quests/MercenaryBase"));
				// The prefab must contain TxtName, IconPosition and Token children, or Find
				// returns null and the calls below fail.
				Text ownerName = mercenaryBase.transform.Find("TxtName").GetComponent<Text>();
				Transform anchorIconTransform = mercenaryBase.transform.Find("IconPosition");
				Transform anchorTokenTransform = mercenaryBase.transform.Find("Token");

				ownerName.text = character.ownerPlayerName;

				// Iconのペアレントを切り替える
				icon.transform.SetParent(anchorIconTransform, false);

				// 褒章アイコンの生成
				var rewardIcon = ItemHelper.CreateIcon(ItemType.EXCHANGE_TOKEN, (int)ServerItemIdUtil.ExchangeTokenElementalType.Gold, 0);
				// 褒章アイコンのスケール変更
				rewardIcon.ChangeScale(0.46f);

				// アイコンのペアレントを切り替える
				rewardIcon.transform.SetParent(anchorTokenTransform, false);

				// The returned object is the mercenary base that holds the character icon, so
				// callers search it for TxtGold, IconFollow and IconFollower.
				iconObject = mercenaryBase;

				this.Select(false);

				return iconObject;
			}

			/// <summary>
			/// Followアイコンのアクティブを切り替える
			/// </summary>
			public void UpdateFollowIcon(bool _follow)
            {
				// Needs CreateIconObject to have set iconObject to the mercenary base.
				var followIcon = iconObject.transform.Find("IconFollow").gameObject;
				followIcon.SetActive(_follow);
			}

			/// <summary>
			/// Followerアイコンのアクティブを切り替える
			/// </summary>
			public void UpdateFollowerIcon(bool _follower)
			{
				var followIcon = iconObject.transform.Find("IconFollower").gameObject;
				followIcon.SetActive(_follower);
			}

			public override CharacterConst.FormationType GetFormationType()
			{
				return this.character.type;
			}

			/// <summary>
			/// キャラクターアイコンのクラスを返します
			/// </summary>
			public CharacterIcon GetCharacterIcon()
			{
				return icon;
			}
		}
	}
}
