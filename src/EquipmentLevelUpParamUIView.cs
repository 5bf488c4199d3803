/*
 * Fills one parameter row of the level-up panel with a label and the values before and after,
 * writing each integer into its text with ToString.
 */
namespace Saga
{
	using UnityEngine;
	using UnityEngine.UI;

	public class EquipmentLevelUpParamUIView : MonoBehaviour
	{
		#region SerializeFields
		/** パラメータ名. */
		[SerializeField]
		private Text textLabel;

		/** 旧パラメータ. */
		[SerializeField]
		private Text textNum;

		/** 新パラメータ. */
		[SerializeField]
		private Text textNumAfter;
		#endregion

		#region Public Methods
		public void Initialize(string _label, int _num, int _numAfter)
		{
			textLabel.text = _label;
			textNum.text = _num.ToString();
			textNumAfter.text = _numAfter.ToString();
		}
		#endregion
	}

}
