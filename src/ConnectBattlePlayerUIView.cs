using UnityEngine;

namespace Saga
{
    public class ConnectBattlePlayerUIView : OtherPlayerBaseView
	{
		/// <summary>
		/// 合計ダメージ数表示
		/// </summary>
		[SerializeField] private StyledText damageText = null;

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="_requester">リクエスト通信のためのオブジェクト</param>
		/// <param name="_other">プレイヤー情報</param>
		public override void Initialize(FriendRequester _requester, OtherPlayer _other, bool _isDetail = true)
		{
			base.Initialize(_requester, _other, _isDetail);

			// Without a damage option the text keeps whatever it last showed.
			if (_other.options.ContainsKey("damage"))
			{
				SetTotalDamageText(_other.options["damage"].ToInt());
			}
		}

		/// <summary>
		/// 合計ダメージ設定
		/// </summary>
		/// <param name="_damage"></param>
		private void SetTotalDamageText(int _damage)
		{
			damageText.text = _damage.ToString();
		}
	}
}
