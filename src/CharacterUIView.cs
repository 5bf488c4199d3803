/*
 * Drives the battle HUD slot for one character. Create instantiates the prefab, Init caches the
 * life gauge bars, SetCharacter builds the character icon and its skill gauge, and a coroutine
 * then fills in the ultimate sprites. Character model notifications arrive through the listener
 * methods and redraw HP, the skill gauge and the defeat and revive state. Pointer handlers turn a
 * short tap into a NotificationCenter post for an ultimate burst or a skill, and a press held for
 * 0.8 seconds into the SkillDetails popup. ultimateButton.enabled also serves as the mode flag,
 * switched by SwitchIcon, that chooses between the ultimate and the plain skill.
 */
using Saga.Tutorials;
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Saga
{
	public class CharacterUIView : MonoBehaviour, IDisposable, NotifyHandler.INotifyListener, CharacterBaseModel.IChangeParamListener
	{
		public GameObject ultimateIcon;
		public EventTrigger ultimateButton;
		public Image ultimateCharaIcon;
		public GameObject charaIcon;
		
		LifeGuageEffect lifeNormal;
		LifeGuageEffect lifeNormalEffect;
		LifeGuageEffect lifeDanger;
		LifeGuageEffect lifeDangerEffect;
		Animator animator;

		GameObject skillFrame;
		CharacterRawIcon icon;
		Image skillSprite;
		GameObject skillLine;
		GameObject skill_ef_max2;
		GameObject skill_ef_skillmax2;
		GameObject skill_ef_skillmax;
		GameObject skill_ef_skill;
		
		[SerializeField]
		private GameObject burstMaxEffect;
		[SerializeField]
		private GameObject burstMaxEffectCombo;
		/// <summary>
		/// Combo effect that SetBurstCombo instantiates for combos other than 1; it is destroyed
		/// before each replacement, so at most one exists.
		/// </summary>
		private GameObject burstCombo;
		
		private string actorId;
		private int characterId;
		private int ultimateId;
		private int skillId;

		private bool isSkillEnable = false;
		private bool isSkillGuageMax = false;

		public Material disableMaterial;

		private SkillDetails skillDetails;
		/// <summary>
		/// Seconds left before a held press opens SkillDetails; 0 means no press is pending.
		/// </summary>
		private float skillLongTapCount = 0.0f;

		public SkillDetails SkillDetails
		{
			set { skillDetails = value; }
			get { return skillDetails; }
		}

		public int CharacterId
		{
			get { return characterId; }
		}

		public string ActorId
		{
			get { return actorId; }
		}

		public static CharacterUIView Create(Character _character, string _actorId, int _ultimateId, int _skillId, GameObject _obj = null)
		{
			// Without a template, the prefab at QuestBattle/CharacterUIView is used, and it must
			// carry a CharacterUIView component.
			if (_obj == null)
			{
				//load
				_obj = Resources.Load<GameObject>("QuestBattle/CharacterUIView");
			}
			var obj = Instantiate(_obj) as GameObject;

			var view = obj.GetComponent<CharacterUIView>();
			view.Init(_character, _actorId, _ultimateId, _skillId);

			return view;
		}

		/// <summary>
		/// Finds the four life bars under UnitLife by path, so every listener call that touches
		/// them needs Init to have run first. The view starts in character mode with ultimateButton
		/// disabled.
		/// </summary>
		void Init(Character _character, string _actorId, int _ultimateId, int _skillId)
		{
			animator = transform.GetComponent<Animator>();
			lifeNormal = transform.Find("UnitLife/ValueGreen").gameObject.GetComponent<LifeGuageEffect>();
			lifeNormalEffect = transform.Find("UnitLife/ValueGreenEffect").gameObject.GetComponent<LifeGuageEffect>();
			lifeDanger = transform.Find("UnitLife/ValueRed").gameObject.GetComponent<LifeGuageEffect>();
			lifeDangerEffect = transform.Find("UnitLife/ValueRedEffect").gameObject.GetComponent<LifeGuageEffect>();
			ultimateButton.enabled = false;

			actorId = _actorId;
			characterId = _character.characterId;
			ultimateId = _ultimateId;
			skillId = _skillId;
			SetCharacter(_character);
		}

		public void Dispose()
		{
			iTween.Stop(gameObject);
		}

		void UpdateLife(int _max, int _current)
		{
			if (lifeNormal == null)
			{
				return;
			}
			// rate is the current share of max, e.g. 300 of 1200 gives 0.25, and it is applied to
			// all four bars. The effect bars get 0.5 as their second SetScale argument where the
			// main bars get 0.
			var rate = (float)_current / (float)_max;
			lifeNormal.SetScale(rate, 0.0f);
			lifeDanger.SetScale(rate, 0.0f);

			lifeNormalEffect.SetScale(rate, 0.5f);
			lifeDangerEffect.SetScale(rate, 0.5f);
		}

		void UpdateLifeInstantly(int _max, int _current)
		{
			if (lifeNormal == null)
			{
				return;
			}

			// The danger threshold comes from integer division: max 1000 gives 200, and max 9
			// gives 1. At or below it, the bars take the same alphas that NotifyHPDanger tweens
			// to, but at once. Above it, the alphas are left as they are.
			var rate = (float)_current / (float)_max;
			//ある程度HPが少ない場合は色を変える

			if (_current <= _max / 5)
			{
				var tmp = lifeNormal.GetComponent<Image>();
				tmp.color = new Color(tmp.color.r, tmp.color.g, tmp.color.b, 0.0f);
				tmp = lifeNormalEffect.GetComponent<Image>();
				tmp.color = new Color(tmp.color.r, tmp.color.g, tmp.color.b, 0.0f);
				tmp = lifeDanger.GetComponent<Image>();
				tmp.color = new Color(tmp.color.r, tmp.color.g, tmp.color.b, 1.0f);
				tmp = lifeDangerEffect.GetComponent<Image>();
				tmp.color = new Color(tmp.color.r, tmp.color.g, tmp.color.b, 0.2f);
			}

			lifeNormal.SetScale(rate, 0.0f);
			lifeNormal.SetFillAmount(rate);
			lifeNormalEffect.SetScale(rate, 0.0f);
			lifeNormalEffect.SetFillAmount(rate);
			lifeDanger.SetScale(rate, 0.0f);
			lifeDanger.SetFillAmount(rate);
			lifeDangerEffect.SetScale(rate, 0.0f);
			lifeDangerEffect.SetFillAmount(rate);
		}

		void setSkillGauge(float rate)
		{
			skillSprite.fillAmount = rate;

			// Mathf.Lerp clamps rate to 0–1, and the result is clamped to -48..46, so rate 0
			// places the line at -48, 0.5 at 0 and 1 at 46.
			float height = Mathf.Clamp(Mathf.Lerp(-60.0f, 60.0f, rate), -48.0f, 46.0f);
			skillLine.transform.localPosition = new Vector3(0.0f, height, 0.0f);
		}

		void UpdateSkill(int _max, int _current)
		{
			var rate = (float)_current / (float)_max;
			if (skillSprite == null)
			{
				return;
			}
			setSkillGauge(rate);

			// The full-gauge post is sent on every update at or above max, not only when the gauge
			// first fills.
			if (rate >= 1.0f)
			{
				var param = new object[] { 
					13, 
					false, 
					actorId 
				};
				Singleton<NotificationCenter>.Instance.PostNotification("GlobalNotifyShowCharacterSerif", param);
			}
		}

		public void SetUltimateMax(bool _max)
		{

		}

		/// <summary>
		/// Counts down a held press only while no tutorial is available. When the count reaches 0,
		/// it opens SkillDetails once, for ultimateId in ultimate mode or skillId otherwise. The
		/// count then stays at or below 0, so the outer check stops it from repeating.
		/// </summary>
		void Update()
		{
			if (skillDetails == null)
			{
				return;
			}

			if (skillLongTapCount > 0.0f)
			{
				if (!Tutorial.isAvailable)
				{
					skillLongTapCount -= Time.deltaTime;
					if (!skillDetails.IsOpen && skillLongTapCount <= 0.0f)
					{
						skillDetails.Show((ultimateButton.enabled) ? ultimateId : skillId, transform.position);
					}
				}
			}
		}

		public void OnPointerDown()
		{
			skillLongTapCount = 0.8f;
		}

		public void OnPointerUp()
		{
			skillLongTapCount = 0.0f;

			// A release that closes an open popup is consumed and fires nothing.
			if (skillDetails != null && skillDetails.IsOpen)
			{
				skillDetails.Close();
				return;
			}

			// In ultimate mode, the tap posts a burst with the ultimate id, character id and actor
			// id. Otherwise, a skill is posted only while isSkillEnable is set.
			if (ultimateButton.enabled)
			{
				var param = new object[] { 
					ultimateId,
					characterId,
					actorId
				};

				Singleton<NotificationCenter>.Instance.PostNotification("GlobalNotifyUltimateBurst", param);
			}
			else
			{
				// スキルを打てるかどうか
				if (!isSkillEnable)
				{
					return;
				}

				var param = new object[] { 
					actorId,
					null
				};
				Singleton<NotificationCenter>.Instance.PostNotification("GlobalNotifySkillCreate", param);
			}
		}

		public void OnPointerExit()
		{
			// Sliding off cancels a pending long press and closes the popup without firing
			// anything.
			skillLongTapCount = 0.0f;

			if (skillDetails != null && skillDetails.IsOpen)
			{
				skillDetails.Close();
				return;
			}
		}

		void ChangeLifeGuage(string _name, LifeGuageEffect _target, float _to)
		{

			// Tweens the bar's alpha from its current value to _to over one second on this
			// gameObject, keeping its RGB; Dispose stops these tweens through iTween.Stop.
			var image = _target.GetComponent<Image>();

			iTween.ValueTo(gameObject, iTween.Hash(
				"from", image.color.a,
				"to", _to,
				"time", 1,
				"name", _name,
				"easeType", "easeInOutQuad",
				"onupdate", (System.Action<System.Object>)((value) =>
				{
					image.color = new Color(image.color.r, image.color.g, image.color.b, (float)value);
				})
				));
		}

		public void SwitchIcon(bool _isCharaToSkill, bool _isEnableUltimate)
		{
			// true enters ultimate mode and moves the ultimate icon after the character icon in
			// sibling order. If the ultimate can't be used, the button and icon get
			// disableMaterial and all burst effects are hidden. false returns to character mode
			// and clears the button material only when the ultimate is usable.
			if (_isCharaToSkill)
			{
				ultimateButton.enabled = true;
				animator.SetTrigger("OnSkill");
				ultimateIcon.transform.SetSiblingIndex(1);
				charaIcon.transform.SetSiblingIndex(0);
				if (!_isEnableUltimate)
				{
					var tmp = ultimateButton.GetComponent<Image>();
					if (tmp != null)
					{
						tmp.material = disableMaterial;
					}
					burstMaxEffect.SetActive(false);
					burstMaxEffectCombo.SetActive(false);
					if (burstCombo != null)
					{
						burstCombo.SetActive(false);
					}
					ultimateCharaIcon.material = disableMaterial;
				}
			}
			else
			{
				ultimateButton.enabled = false;
				animator.SetTrigger("OnChara");
				ultimateIcon.transform.SetSiblingIndex(0);
				charaIcon.transform.SetSiblingIndex(1);
				var tmp = ultimateButton.GetComponent<Image>();
				if (tmp != null && _isEnableUltimate)
				{
					tmp.material = null;
				}
			}
		}

		public void SetBurstCombo(int _combo)
		{
			// Clears the greyed look and shows the effect for the combo. A combo of 1 uses
			// burstMaxEffect. Any other value loads a prefab by suffix, e.g. 3 loads
			// QuestBattle/burstCombo3 and parents it under ultimateIcon.
			var tmp = ultimateButton.GetComponent<Image>();
			ultimateCharaIcon.material = null;
			if (tmp != null)
			{
				tmp.material = null;
			}
			if (_combo == 1)
			{
				if (burstCombo != null)
				{
					Destroy(burstCombo);
					burstCombo = null;
				}
				burstMaxEffect.SetActive(true);
				burstMaxEffectCombo.SetActive(false);
			}
			else
			{
				if (burstCombo != null)
				{
					Destroy(burstCombo);
					burstCombo = null;
				}
				burstCombo = Instantiate(Resources.Load<GameObject>("QuestBattle/burstCombo" + _combo)) as GameObject;
				burstCombo.transform.SetParent(ultimateIcon.transform, false);
				burstMaxEffect.SetActive(false);
				burstMaxEffectCombo.SetActive(true);
			}
		}

		public void HideBurstEffect()
		{
			// Deactivates burstCombo rather than destroying it, so SetBurstCombo can later destroy
			// and replace it.
			if (burstCombo != null)
			{
				burstCombo.SetActive(false);
			}
			burstMaxEffect.SetActive(false);
			burstMaxEffectCombo.SetActive(false);
			var tmp = ultimateButton.GetComponent<Image>();
			ultimateCharaIcon.material = disableMaterial;
			if (tmp != null)
			{
				tmp.material = disableMaterial;
			}
		}

		#region listener

		public void NotifyDefeat()
		{
			// Empties all four bars, hides the skill frame and danger mark, and leaves the
			// ultimate button disabled and greyed out.
			skillFrame.gameObject.SetActive(false);
			icon.SetActives(false, CharacterRawIcon.DefineParts.DANGER);
			icon.SetImages(CharacterRawIcon.DefineParts.NORMAL | CharacterRawIcon.DefineParts.BATTLE_ICON | CharacterRawIcon.DefineParts.ULTIMATE_BURST | CharacterRawIcon.DefineParts.STAR | CharacterRawIcon.DefineParts.JOB);
			lifeNormal.SetFillAmount(0.0f);
			lifeDanger.SetFillAmount(0.0f);
			lifeNormalEffect.SetFillAmount(0.0f);
			lifeDangerEffect.SetFillAmount(0.0f);
			ultimateButton.enabled = false;
			var tmp = ultimateButton.GetComponent<Image>();
			if (tmp != null)
			{
				tmp.material = disableMaterial;
			}
			ultimateCharaIcon.material = disableMaterial;
			burstMaxEffect.SetActive(false);
			burstMaxEffectCombo.SetActive(false);
			if (burstCombo != null)
			{
				burstCombo.SetActive(false);
			}
		}

		public void NotifyInitDefeat()
		{
			NotifyDefeat();
		}

		public void NotifyRevive()
		{
			// Only the skill frame and the icon image come back; the bars are not refilled here.
			skillFrame.gameObject.SetActive(true);
			icon.SetImages(CharacterRawIcon.DefineParts.BATTLE_ICON);
		}

		/// <summary>
		/// HP変更
		/// </summary>
		/// <param name="_max"></param>
		/// <param name="_current"></param>
		public void NotifyChangeHp(int _max, int _current, int _result, bool _isInstantly)
		{
			// The gauge is drawn from _result. _isInstantly chooses between the instant redraw,
			// which can apply danger colours, and the plain rescale.
			if (_isInstantly)
			{
				UpdateLifeInstantly(_max, _result);
			}
			else
			{
				UpdateLife(_max, _result);
			}
		}

		public void NotifyChangeSkillPoint(int _max, int _current)
		{
			UpdateSkill(_max, _current);
		}

		public void SetCharacter(Character _character)
		{
			// Builds the icon as the first child of charaIcon, then caches the skill gauge parts
			// by path inside it. The icon prefab must therefore contain SkillGuage with Sprite,
			// msk/line and the four effect children.
			icon = CharacterHelper.CreateIcon(_character, CharacterRawIcon.DefineParts.NORMAL | CharacterRawIcon.DefineParts.STAR | CharacterRawIcon.DefineParts.JOB | CharacterRawIcon.DefineParts.RARITY);
			icon.transform.SetParent(charaIcon.transform, false);
			icon.transform.SetAsFirstSibling();
			icon.transform.localPosition = new Vector3(0.2f, 0.0f, 0.0f);
			icon.ChangeScale(1.4f);

			skillFrame = icon.transform.Find("SkillGuage").gameObject;
			skillSprite = skillFrame.transform.Find("Sprite").GetComponent<Image>();
			skillLine = skillFrame.transform.Find("msk/line").gameObject;
			skill_ef_max2 = skillFrame.transform.Find("ef_max2").gameObject;
			skill_ef_skillmax2 = skillFrame.transform.Find("ef_skillmax2").gameObject;
			skill_ef_skillmax = skillFrame.transform.Find("ef_skillmax").gameObject;
			skill_ef_skill = skillFrame.transform.Find("ef_skill").gameObject;
			setSkillGauge(0.0f);
			// Ultimate sprites are applied by a coroutine because the icon may still be loading.
			StartCoroutine(IconLoad(_character.characterId, _character.DisplayLevel, _character.ultimeteSkillId));
		}

		IEnumerator IconLoad(int _characterId, int _displayLevel, int _ultimateId)
		{
			// Waits one frame at a time until the icon finishes loading.
			while (icon.isLoading)
			{
				yield return null;
			}
			var tmpSprite = Singleton<ResourceManager>.Instance.FetchCharacterIcon(_characterId, _displayLevel);
			if (tmpSprite != null)
			{
				ultimateCharaIcon.sprite = tmpSprite;
			}
			Image image = ultimateButton.GetComponent<Image>();
			var sprites = Singleton<ResourceManager>.Instance.FetchWithSubAssets<Sprite>("Additional/Images/Ultimate/icon_burst", "icon_burst");
			// If the sprite sheet isn't available, the bundle is requested and the fetch is
			// repeated until it returns a sheet.
			while (sprites == null)
			{
				Singleton<ResourceManager>.Instance.GetAssetBundle("Additional/Images/Ultimate/icon_burst", AssetType.SPRITESHEET);
				sprites = Singleton<ResourceManager>.Instance.FetchWithSubAssets<Sprite>("Additional/Images/Ultimate/icon_burst", "icon_burst");
			}
			tmpSprite = null;
			// The button sprite is the sheet entry named icon_limit_ plus the ultimate id, e.g.
			// icon_limit_5; with no match, the sprite is left unchanged.
			if ((tmpSprite = (Sprite)(Array.Find(sprites, (item) => { return item.name == "icon_limit_" + _ultimateId; }))) != null)
				image.sprite = tmpSprite;
		}

		/// <summary>
		/// HPがピンチ状態
		/// </summary>
		public void NotifyHPDanger()
		{
			// The danger state fades the green bars out, brings the red bar to full alpha and its
			// effect bar to 0.2, each as a named one-second tween.
			icon.SetActives(true, CharacterRawIcon.DefineParts.DANGER);
			ChangeLifeGuage("lifeChange", lifeNormal, 0.0f);
			ChangeLifeGuage("lifeEffectChange", lifeNormalEffect, 0.0f);
			ChangeLifeGuage("dangerChange", lifeDanger, 1.0f);
			ChangeLifeGuage("dangerEffectChange", lifeDangerEffect, 0.2f);
		}

		/// <summary>
		/// HPが通常状態
		/// </summary>
		public void NotifyHPNormal()
		{
			// Reverses NotifyHPDanger: the green bar returns to full alpha, its effect bar to 0.2,
			// and both red bars fade out.
			icon.SetActives(false, CharacterRawIcon.DefineParts.DANGER);
			ChangeLifeGuage("lifeChange", lifeNormal, 1.0f);
			ChangeLifeGuage("lifeEffectChange", lifeNormalEffect, 0.2f);
			ChangeLifeGuage("dangerChange", lifeDanger, 0.0f);
			ChangeLifeGuage("dangerEffectChange", lifeDangerEffect, 0.0f);
		}

		/// <summary>
		/// This and the other listener members below have empty bodies, so those notifications
		/// change nothing on this view.
		/// </summary>
		public void NotifyDefeatEnemy()
		{

		}

		public void NotifyHeal(HealInformation _heal)
		{
		}

		public void NotifyEnableSkill(bool isEnable, bool isSkillGuageMax)
		{
			// 値の変化がなかったらスルー
			if (isSkillEnable == isEnable)
			{
				return;
			}

			// The cached flags gate the skill post in OnPointerUp. A full gauge swaps the fill
			// sprite and line for the four max effects; otherwise the reverse happens.
			isSkillEnable = isSkillGuageMax;
			this.isSkillGuageMax = isSkillGuageMax;

			skillSprite.gameObject.SetActive(!isSkillGuageMax);
			skillLine.SetActive(!isSkillGuageMax);

			skill_ef_max2.SetActive(isSkillGuageMax);
			skill_ef_skillmax2.SetActive(isSkillGuageMax);
			skill_ef_skillmax.SetActive(isSkillGuageMax);
			skill_ef_skill.SetActive(isSkillGuageMax);
		}

		public void NotifyEnableSkillGuage(bool isEnable)
		{
			// Skips the call when the frame is already in the requested state.
			if (isEnable == skillFrame.activeSelf)
			{
				return;
			}
			skillFrame.SetActive(isEnable);
		}

		public void NotifyPartyType(CharacterConst.PartyType type)
		{

		}






		public void NotifyUpdatePosition(Vector3 _position)
		{

		}

		public void NotifyLookAt(Vector3 _position)
		{

		}

		public void NotifySlerpLookAt(Vector3 _position)
		{

		}

		public void NotifyStartMove(Vector3 _position)
		{

		}

		public void NotifyStartAnimation()
		{

		}

		/// <summary>
		/// Idleモーション開始
		/// </summary>
		public void NotifyStartAnimationIdle()
		{
		}

		/// <summary>
		/// effectのemitterを表示
		/// </summary>
		/// <param name="_effectPath"></param>
		public void NotifyShowEffectEmitter(string _effectPath)
		{

		}

		/// <summary>
		/// effectのrootを表示
		/// </summary>
		/// <param name="_effectPath"></param>
		public void NotifyShowEffectRoot(string _effectPath)
		{

		}

		/// <summary>
		/// エネミーの位置に向かって攻撃
		/// </summary>
		/// <param name="_position"></param>
		public void NotifyAttack(Vector3 _position)
		{

		}

		/// <summary>
		/// ダメージを受けた
		/// </summary>
		/// <param name="_value"></param>
		public void NotifyDamage(string _effectPath, int _value, BattleConst.AttackType _attackType, bool _isCritical, BattleConst.Element _element, BattleConst.Bonus _bonus, BattleConst.COUNTER _counter)
		{

		}

		public void NotifyShowText(BattleConst.DamageTextType _type, string _text)
		{

		}

		public void NotifyScale(float _scale)
		{
			
		}

		public void NotifyAddStatusAilment(Ailment _ailment)
		{

		}

		public void NotifyRemoveStatusAilment(Ailment _ailment)
		{

		}

		public void NotifyAddStatusEffect(CharacterConst.Parameter _id, int _value, BattleConst.EffectParamsType _type)
		{

		}

		public void NotifyRemoveStatusEffect(CharacterConst.Parameter _id, int _value, BattleConst.EffectParamsType _type)
		{

		}

		#endregion

		private class SerifParam
		{
			public int type;
			public string text;
			public SerifParam(int _type, string _text)
			{
				type = _type;
				text = _text;
			}
		}
	}
}
