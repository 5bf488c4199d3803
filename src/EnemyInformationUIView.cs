/*
 * Fills the enemy information popup from a Character. It sets up and shows the status graph,
 * writes the name and detail text, and places the character icon at 1.4× scale. It also sets
 * localized labels for attack position, race and gender.
 */
using UnityEngine;

namespace Saga
{
	/// <summary>エネミー情報ポップUI管理クラス</summary>
	public class EnemyInformationUIView : MonoBehaviour
	{
		[SerializeField] private AttributeGraphUIView attributeGraph = null;	// ステータスグラフ
		[SerializeField] private Transform trnIconEmitter = null;				// キャラクターアイコンのTransform
		[SerializeField] private UnityEngine.UI.Text textName = null;					// 名前ラベル
		[SerializeField] private UnityEngine.UI.Text textAttackType = null;				// 攻撃タイプラベル
		[SerializeField] private UnityEngine.UI.Text textRace = null;					// 種族ラベル
		[SerializeField] private UnityEngine.UI.Text textGender = null;					// 性別ラベル
		[SerializeField] private UnityEngine.UI.Text textDetail = null;					// 説明ラベル

		// ビューの初期化
		public void Initialize(Character _character)
		{
			attributeGraph.SetUp(_character, 5);
			attributeGraph.gameObject.SetActive(true);

			textName.text = _character.characterName;
			textDetail.text = _character.characterDetail;
			
			// キャラクターアイコン表示
			CharacterRawIcon icon = CharacterHelper.CreateIcon(_character, CharacterRawIcon.DefineParts.BASIC_ICON);
			// The icon is optional; when it is null, only the icon step is skipped.
			if (icon != null)
			{
				icon.transform.SetParent(trnIconEmitter, false);
				icon.ChangeScale(1.4f);
			}

			// 攻撃タイプ
			switch (_character.type)
			{
				case CharacterConst.FormationType.FRONT:
					textAttackType.text = I18n.Instance.t("position_front");
					break;
				case CharacterConst.FormationType.MAGIC:
					textAttackType.text = I18n.Instance.t("position_majic");
					break;
				case CharacterConst.FormationType.REAR:
					textAttackType.text = I18n.Instance.t("position_back");
					break;
			}

			// 種族
			textRace.text = I18n.Instance.t(string.Format("race_{0}", (int) _character.race));

			// 性別表示
			if (_character.gender == CharacterConst.GenderType.MALE)
			{
				textGender.text = I18n.Instance.t("male");
			}
			else if (_character.gender == CharacterConst.GenderType.FEMALE)
			{
				textGender.text = I18n.Instance.t("female");
			}
		}
	}
}
