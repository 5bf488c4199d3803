namespace Saga
{
	public class MessageBoxConst
	{
		/// <summary>
		/// Values run from 0 in declaration order, so inserting a member in the middle shifts every
		/// later button layout.
		/// </summary>
		public enum MsgBoxButton
		{
			OK,							// OK
			OK_CANCEL,					// OK, Cancel
			YES_NO,						// Yes, No
			YES_NO_CANCEL,				// Yes, No, Cancel
			JUMP_TO_QUEST,				// クエスト画面	（暫定処理）
			JUMP_TO_GEM_SHOP,			// スキルジェム画面	（暫定処理）
			JUMP_TO_SHOP,				// ショップ画面	（暫定処理）
			NOW_LATER,					// 今すぐ, あとで
			RETRY_TITLE,				// リトライ, タイトルに戻る
			RETURN_RETIRE,				// 確認のためのゲームのリタイア
		};

		/// <summary>
		/// Results are implicit from 0 in this order; persisted or compared ints depend on the
		/// order being kept.
		/// </summary>
		public enum MsgBoxResult : int
		{
			YES,
			NO,
			OK,
			CANCEL,
			ABORT,
			RETRY,
			IGNORE,
			/// <summary>
			/// Extra result beyond the standard dialog set, used where a dialog offers to clear the
			/// cache.
			/// </summary>
			CACHE_CLEAR,				// キャッシュクリア
		};
	}
}
