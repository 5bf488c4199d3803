/*
 * Holds the string keys for global notifications, which any part of the game can post or listen
 * for. The keys are grouped by boss HP, battle events, display, buttons, gauges, camera,
 * per-screen operation locks and dialogs. A PacketResult enum records the outcome of issuing a
 * packet. A sender and a listener match only when they use the identical string, so keys should be
 * read from here. As const fields, the values are copied into calling code at compile time, so a
 * changed value takes effect only after that code is rebuilt.
 */
using UnityEngine;

namespace Saga
{
	/// <summary>
	/// 通知名
	/// </summary>
	/// <remarks>
	/// 1ファイルにまとめると管理が煩雑になるため、ジャンルごとにファイルを分けています。
	/// このファイルにはグローバル通知（どこからでも通知操作できる通知）を定義しています。
	/// </remarks>
	public static class NotifyConst
	{
		//ボスHP系
		public const string BOSS_HP_0 = "GlobalNotifyBossHp0";
		/// <summary>
		/// Each HP stage has its own key, so a listener can react to a single stage without
		/// inspecting a payload.
		/// </summary>
		public const string BOSS_HP_25 = "GlobalNotifyBossHp25";
		public const string BOSS_HP_50 = "GlobalNotifyBossHp50";
		public const string BOSS_HP_75 = "GlobalNotifyBossHp75";

		//バトル系
		public const string BATTLE_CHARACTER_ATTACK_HIT_CHECK = "GlobalNotifyAttackHitCheck";					//当たり判定開始
		/// <summary>
		/// Command techniques get a key separate from the other skill kinds, so a listener for one
		/// kind is not triggered by the other.
		/// </summary>
		public const string BATTLE_SKILL_CREATE = "GlobalNotifySkillCreate";									//スキル(投影、魔物技、敵魔物技)生成
		public const string BATTLE_SKILL_CREATE_COMMAND = "GlobalNotifySkillCreateCommand";						//スキル(コマンド技)生成
		public const string BATTLE_SKILL_CANCEL = "GlobalNotifySkillCancel";									//スキル(コマンド技)キャンセル
		public const string BATTLE_TRESURE_CREATE = "GlobalNotifyTresureCreate";								//宝箱生成
		public const string BATTLE_TRESURE_REMOVE = "GlobalNotifyTresureRemove";								//宝箱削除
		public const string BATTLE_ARROW_CREATE = "GlobalNotifyArrowCreate";									//矢印生成
		public const string BATTLE_ARROW_REMOVE = "GlobalNotifyArrowRemove";									//矢印削除
		/// <summary>
		/// Start, execute and end of the burst are three distinct keys, so a listener that needs
		/// the whole sequence must subscribe to each of them.
		/// </summary>
		public const string BATTLE_ULTIMATE_BURST = "GlobalNotifyUltimateBurst";								//究極魔鋼
		public const string BATTLE_ULTIMATE_BURST_END = "GlobalNotifyUltimateburstEnd";							//究極魔鋼終了
		public const string BATTLE_ULTIMATE_BURST_EXECUTE = "GlobalNotifyUltimateburstExecute";					//究極魔鋼発動
		public const string BATTLE_DEFEAT_CHARACTER = "GlobalNotifyDefeatCharacter";							//キャラクター撃破
		public const string BATTLE_TARGET_PLAYER = "GlobalNotifyTargetPlayer";									//ターゲットになったキャラ(スキルのUVスクロール用)

		//表示系
		public const string SHOW_DAMAGE_TEXT = "GlobalNotifyShowDamageText";									//ダメージ表示
		public const string SHOW_TRESURE_ITEM = "GlobalNotifyShowTresureItem";									//宝箱出現
		public const string SHOW_CHARACTER_SERIF = "GlobalNotifyShowCharacterSerif";							//キャラクターのセリフ表示

		//ボタン値
		public const string CHANGE_ULTIMATE_BUTTON_MODE = "GlobalNotifyChangeUltimateButtonMode";				//究極魔鋼のボタン変化

		//ゲージ
		public const string UPDATE_BURST_CONBO = "GlobalNotifyUpdateBurstCombo";								//コンボ数も必要だったのでここにセット

		//カメラ演出
		public const string CAMERA_SHAKE = "GlobalNotifyCameraShake";											//画面ゆらし
		public const string CAMERA_BLUR = "GlobalNotifyCameraBlur";												//怒り突進時の画面効果
		public const string CAMERA_ULTIMATE_BURST = "GlobalNotifyCameraUltimateburst";							//アルティメットキャストのアニメ終了時通知

		//操作制限
		public const string ENABLE_OPERATION_CHARACTER = "GlobalNotifyEnableOperationCharacter";				//キャラ
		/// <summary>
		/// With one key per screen, each screen's input can be enabled or disabled without touching
		/// the others.
		/// </summary>
		public const string ENABLE_OPERATION_GACHA = "GlobalNotifyEnableOperationGacha";						//契約
		public const string ENABLE_OPERATION_SHOP = "GlobalNotifyEnableOperationShop";							//魔窟
		public const string ENABLE_OPERATION_BLACKSMITH = "GlobalNotifyEnableOperationBlackSmith";				//鍛冶屋
		public const string ENABLE_OPERATION_MISSION = "GlobalNotifyEnableOperationMission";					//ミッション
		public const string ENABLE_OPERATION_OPTION = "GlobalNotifyEnableOperationOption";						//オプション
		public const string ENABLE_OPERATION_PLAYER = "GlobalNotifyEnableOperationPlayer";						//友人
		public const string ENABLE_OPERATION_INFO = "GlobalNotifyEnableOperationInfo";							//お知らせ
		public const string ENABLE_OPERATION_PRESENTBOX = "GlobalNotifyEnableOperationPresentBox";				//プレゼント
		public const string ENABLE_OPERATION_GUILD = "GlobalNotifyEnableOperationGuild";						//ギルド
		public const string ENABLE_OPERATION_ARENA_REWARD = "GlobalNotifyEnableOperationArenaReward";			//アリーナ報酬
		public const string ENABLE_OPERATION_RENTAL_REWARD = "GlobalNotifyEnableOperationRentalReward";			//レンタル報酬

		//ダイアログ系(誤タップ防止のためタップ操作をしないだけでオーバーレイ、アラートは使用しない、排他分は全てここで制御する)
		public const string SHOW_OBTAIN_LOGIN_BONUS = "GlobalNotifyShowObtainLoginBonus";						//ログイン報酬表示
	}
	
	/// <summary>
	/// パケット発行の結果
	/// </summary>
	public enum PacketResult
	{
		/// <summary>
		/// NONE is 0, so it is also the value of a PacketResult field that was never assigned.
		/// </summary>
		NONE = 0,
		SUCCESS = 1,
		/// <summary>
		/// Failure codes start at 100 and the following members count up implicitly, which makes
		/// POPUP_FAILURE_SCENE_RELOAD 101 and POPUP_FAILURE_JUMP_START 102. Inserting a member here
		/// shifts every later value.
		/// </summary>
		POPUP_FAILURE = 100,
		POPUP_FAILURE_SCENE_RELOAD,
		POPUP_FAILURE_JUMP_START,
	}
}
