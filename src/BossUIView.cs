/*
 * Shows a boss's life gauge and keeps it in step with HP notifications. Create instantiates the
 * prefab, makes sure the component exists and hands the Bar its gauge parameters through
 * Initialize. After that, NotifyChangeHp is the only listener method that changes anything, and
 * SetStep lets callers pick the bar index directly.
 */
using UnityEngine;


namespace Saga{
	public class BossUIView : MonoBehaviour, NotifyHandler.INotifyListener, CharacterBaseModel.IChangeParamListener {
		Bar life;
		
		/// <summary>
		/// Must run before any other member, since every gauge call goes through the Bar found here
		/// on the passed object.
		/// </summary>
		private void Initialize(GameObject _object, int _max, int _first, int _second){
			life = _object.GetComponent<Bar>();
			life.SetGaugeParams(_max, _first, _second);
		}

		public static BossUIView Create(int _max, int _first, int _second){
			GameObject obj = Instantiate(Resources.Load<GameObject>("ConnectBattle/BossUIView"));

			BossUIView ui = obj.GetComponent<BossUIView>();
			
			// Falls back to adding the component so that a prefab without it still yields a
			// working view.
			if(ui == null)
				ui = obj.AddComponent<BossUIView>();
			
			ui.Initialize(obj, _max, _first, _second);


			return ui;
		}
		public void SetStep(int _step){
			life.SetIndex(_step);
		}
		#region NotifyHandler.INotifyListener implementation
		/// <summary>
		/// Instant updates set both index and value to the result. Otherwise only the difference is
		/// passed on: current 800 and result 650 calls ReduceFrom(150), 650 to 800 calls
		/// GainFrom(150), and an unchanged value is simply set again.
		/// </summary>
		public void NotifyChangeHp (int _max, int _current, int _result, bool _isInstantly)
		{

			// ディレイで演出ならここに演出を書いて.
			if(_isInstantly){
				life.SetIndex(_result);
				life.SetValue(_result);
			}else{
				if(_current > _result){
					life.ReduceFrom((_current - _result));
				}else if(_current < _result){
					life.GainFrom((_result - _current));
				}else{
					life.SetValue(_result);
				}
			}
		}

		/// <summary>
		/// The remaining notifications are left empty, so position, animation, effect and status
		/// events have no visible effect on this view.
		/// </summary>
		public void NotifyPartyType (CharacterConst.PartyType type)
		{
		}

		public void NotifyUpdatePosition (Vector3 _position)
		{
		}

		public void NotifyLookAt (Vector3 _position)
		{
		}

		public void NotifySlerpLookAt (Vector3 _position)
		{
		}

		public void NotifyStartMove (Vector3 _position)
		{
		}

		public void NotifyStartAnimation ()
		{
		}

		public void NotifyStartAnimationIdle ()
		{

		}

		public void NotifyShowEffectEmitter (string _effectPath)
		{
		}

		public void NotifyShowEffectRoot (string _effectPath)
		{
		}

		public void NotifyAttack (Vector3 _position)
		{
		}

		public void NotifyDamage (string _effectPath, int _value, BattleConst.AttackType _attackType, bool _isCritical, BattleConst.Element _element, BattleConst.Bonus _bonus, BattleConst.COUNTER _counter)
		{

		}

		public void NotifyShowText (BattleConst.DamageTextType _type, string _text)
		{
		}

		public void NotifyHeal (HealInformation _heal)
		{
		}


		public void NotifyDefeat ()
		{
		}

		public void NotifyInitDefeat ()
		{
		}

		public void NotifyRevive ()
		{
		}

		public void NotifyScale (float _scale)
		{
		}

		public void NotifyChangeSkillPoint (int _max, int _current)
		{
		}

		public void NotifyHPDanger ()
		{
		}

		public void NotifyHPNormal ()
		{
		}

		public void NotifyDefeatEnemy ()
		{
		}

		public void NotifyStatusEffect ()
		{
		}

		public void NotifyAddStatusAilment (Ailment _ailment)
		{
		}

		public void NotifyRemoveStatusAilment (Ailment _ailment)
		{
		}

		public void NotifyEnableSkill (bool isEnable, bool isSkillGuageMax)
		{
		}
		
		public void NotifyEnableSkillGuage(bool isEnable){
		}
		
		public void NotifyAddStatusEffect (CharacterConst.Parameter _id, int _value, BattleConst.EffectParamsType _type)
		{
		}

		public void NotifyRemoveStatusEffect (CharacterConst.Parameter _id, int _value, BattleConst.EffectParamsType _type)
		{
		}
	}
	#endregion
}
