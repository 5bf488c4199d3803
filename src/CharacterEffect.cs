/*
 * Drives a character's material effects: shader choice by quality and petrification, multiply and
 * add colors chosen from bit flags, a damage flash, a buff/debuff flash, fog weight and timed
 * fades. Awake finds the renderer and its materials, which SetShader and every color setter rely
 * on. Update runs at most one timed effect per frame, with a fade taking precedence over damage
 * and damage over buff/debuff. A running fade also blocks new damage and buff/debuff flashes.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Saga
{
public class CharacterEffect : MonoBehaviour {
	#region define
	/// <summary>
	/// Each value is a single bit, so several multiply states can be active at once in
	/// mulColorStatus.
	/// </summary>
	public const int MULCOLOR_BLACK_OUT	= 2;
	public const int MULCOLOR_FADE		= 4;
	public const int MULCOLOR_FROZEN	= 16;
	public const int MULCOLOR_SKILL	= 32;
	public const int MULCOLOR_BLACK	= 64;
	public const int MULCOLOR_DEFUALT	= 128;
	private const int ADDCOLOR_BUFF	= 4;
	private const int ADDCOLOR_FROZEN = 16;
	private const int ADDCOLOR_DEFUALT = 32;
	#endregion
	/// <summary>
	/// SetMulPriorityColor uses the first entry found during enumeration whose bit is set in
	/// mulColorStatus.
	/// </summary>
	[System.NonSerialized] public Dictionary<int, Color> mulColors = new Dictionary<int, Color>(){
		{MULCOLOR_BLACK_OUT, new Color(0.3f, 0.3f, 0.3f, 1.0f)},
		{MULCOLOR_FADE,	 new Color(1.0f, 1.0f, 1.0f, 1.0f)},
		{MULCOLOR_FROZEN,	 new Color(0.58f, 0.8f, 1.0f, 1.0f)},
		{MULCOLOR_SKILL,	 new Color(0.3f, 0.3f, 0.3f, 1.0f)},
		{MULCOLOR_BLACK,	 new Color(0.2f, 0.2f, 0.2f, 1.0f)},
		{MULCOLOR_DEFUALT,	 Color.white},
	};
	/// <summary>
	/// Starts with the default bit set, so the default color applies while no other state is
	/// active.
	/// </summary>
	private int mulColorStatus = MULCOLOR_DEFUALT;
	[System.NonSerialized] public Dictionary<int, Color> addColors = new Dictionary<int, Color>(){
		{ADDCOLOR_BUFF,		 new Color(1.0f, 0.74f, 0.0f, 0.6f)},
		{ADDCOLOR_FROZEN,	 new Color(0.18f, 0.18f, 0.18f, 1.0f)},
		{ADDCOLOR_DEFUALT,	 new Color(0, 0, 0, 0)},
	};
	private int addColorStatus = 0;
	/// <summary>
	/// Upper bound for the damage effect value.
	/// </summary>
	private static float DAMAGE_EFFECT_MAX = 0.65f;
	public Renderer skinned;
	protected Material[] matList;
	#region Damage
	private struct DamageParams {
		public bool enable;
		public float lifetime {get; private set;}
		public float timer;
		public DamageParams(float _lifetime) {
			enable		= false;
			timer		= 0.0f;
			lifetime	= _lifetime;
		}
	}
	/// <summary>
	/// The damage flash lasts 0.15 seconds.
	/// </summary>
	private DamageParams damage = new DamageParams(0.15f);
	#endregion
	#region BuffDebuff
	private DamageParams buffdebuff	= new DamageParams(0.15f);
	#endregion
	#region Critical
	private DamageParams critical = new DamageParams(0.15f);
	#endregion
	#region Fade
	private delegate bool FadeDelegate();
	private struct FadeParams {
		public bool enable;
		public float duration;
		public float timer;
		public FadeDelegate main;
		public System.Action callBack;
		public float alpha;
	}
	private FadeParams fadeParams = new FadeParams();
	#endregion
	protected virtual void Awake() {
		// A SkinnedMeshRenderer is preferred, with a MeshRenderer as the fallback.
		skinned = GetComponentInChildren<SkinnedMeshRenderer>();
		if(skinned == null){
			skinned = GetComponentInChildren<MeshRenderer>();
		}

		if(skinned.material != null) {
			matList = skinned.materials;
			SetShader();
			if(skinned.material.HasProperty("_MulColor")){
				// The default multiply color is taken from the material so that returning to the
				// default state restores its own color.
				mulColors[MULCOLOR_DEFUALT] = skinned.material.GetColor("_MulColor");
			}
		}
	}

	public void SetShader(bool _isPertification = false){
		string bodyshader	 = "SAGA/Character/BodyShader";
		string faceshader	 = "SAGA/Character/FaceShader";
		int performanceQuality	 = PerformanceSetting.GetQuality();
		// A quality of 0 or less chooses the low shaders, and petrification chooses the stone
		// variants at either quality.
		if(performanceQuality <= 0){//高画質設定のOFF
			if(_isPertification){
				bodyshader = "SAGA/Character/BodyLowStoneShader";
				faceshader = "SAGA/Character/FaceLowStoneShader";
			}
			else{
				bodyshader = "SAGA/Character/BodyLowShader";
				faceshader = "SAGA/Character/FaceLowShader";
			}
		}
		else{
			if(_isPertification){
				bodyshader = "SAGA/Character/BodyStoneShader";
				faceshader = "SAGA/Character/FaceStoneShader";
			}
		}

		for(int i = 0; i < matList.Length; i++){
			// Materials whose name contains "face" get the face shader, and all others get the
			// body shader.
			if(0 <= matList[i].name.IndexOf("face")) {
				matList[i].shader = Shader.Find(faceshader);
			}
			else{
				matList[i].shader = Shader.Find(bodyshader);
			}
		}
	}

	/// <summary>
	/// If damage starts during a buff/debuff flash, the buff/debuff is paused until the damage
	/// flash ends.
	/// </summary>
	private void Update(){
		if(fadeParams.enable){
			Fade();
		}
		else if(damage.enable){
			Damage();
		}
		else if(buffdebuff.enable) {
			BuffDebuff();
		}
	}

	private void EnableMulColorStatus(int _state){
		mulColorStatus |= _state;
		SetMulPriorityColor();
	}

	private void DisableMulColorStatus(int _state){
		mulColorStatus &= ~_state;
		SetMulPriorityColor();
	}

	private void EnableAddColorStatus(int _state){
		addColorStatus |= _state;
		SetAddPriorityColor();
	}

	private void DisableAddColorStatus(int _state){
		addColorStatus &= ~_state;
		SetAddPriorityColor();
	}

	private void SetMulPriorityColor(){
		Color _color = mulColors[MULCOLOR_DEFUALT];
		foreach(var _item in mulColors){
			// An entry matches only when all bits of its key are set.
			if((mulColorStatus & _item.Key) == _item.Key){
				_color = _item.Value;
				break;
			}
		}
		SetMulColor(_color);
	}
	private void SetMulColor(Color _color){
		if(!skinned.material.HasProperty("_MulColor")){return;}
		if(skinned.materials != null && skinned.materials.Length > 0){
			foreach(var _mat in skinned.materials) {
				_mat.SetColor("_MulColor", _color);
			}
		}
	}

	private void SetAddPriorityColor(){
		Color _color = addColors[ADDCOLOR_DEFUALT];
		foreach(var _item in addColors){
			if((addColorStatus & _item.Key) == _item.Key){
				_color = _item.Value;
				break;
			}
			_color = _item.Value;
		}
		SetAddColor(_color);
	}

	private void SetAddColor(Color _color){
		if(!skinned.material.HasProperty("_AddColor")){return;}
		if(skinned.materials != null && skinned.materials.Length > 0){
			foreach(var _mat in skinned.materials) {
				_mat.SetColor("_AddColor", _color);
			}
		}
	}

	private void SetDamageEffect(float _power){
		if(skinned.materials != null && skinned.materials.Length > 0) {
			foreach(var _mat in skinned.materials) {
				if(_mat.HasProperty("_DamageEffect")){
					_mat.SetFloat("_DamageEffect", _power);
				}
			}
		}
	}

	private void SetFogWeight(float _fog){
		if(!skinned.material.HasProperty("_Fog")){return;}
		if(skinned.materials != null && skinned.materials.Length > 0){
			foreach(var _mat in skinned.materials) {
				_mat.SetFloat("_Fog", _fog);
			}
		}
	}

	#region define method.
	public void OnBlackOut(int _state){
		EnableMulColorStatus(_state);
	}
	public void OnBlackOutEnd(int _state){
		DisableMulColorStatus(_state);
	}

	public void OnFrozen(){
		EnableMulColorStatus(MULCOLOR_FROZEN);
		EnableAddColorStatus(ADDCOLOR_FROZEN);
	}
	public void OnFrozenEnd(){
		DisableMulColorStatus(MULCOLOR_FROZEN);
		DisableAddColorStatus(ADDCOLOR_FROZEN);
	}

	public void DefualtColor(){
		mulColorStatus = MULCOLOR_DEFUALT;
		SetMulPriorityColor();
	}

	#region Damage
	public void OnDamage(){
		if(fadeParams.enable){
			return;
		}

		damage.enable = true;
		damage.timer = 0;
	}
	private void Damage(){
		// The effect value is 1 - timer² capped at 0.65. At timer 0.1 this gives 0.99, capped to
		// 0.65, so the flash holds at 0.65 until timer reaches 0.15 and then drops to 0.
		float _effect = 1 - Mathf.Pow(damage.timer, 2);

		if(_effect <= 0 || damage.lifetime <= damage.timer) {
			_effect = 0;

			Damaged();
		}
		else if(DAMAGE_EFFECT_MAX < _effect) {
			_effect = DAMAGE_EFFECT_MAX;
		}

		SetDamageEffect(_effect);

		damage.timer += Time.deltaTime;
	}
	private void Damaged() {
		damage.enable = false;
	}
	#endregion

	#region BuffDebuff
	public void OnBuffDebuff() {
		if(fadeParams.enable) {
			return;
		}

		buffdebuff.enable = true;
		buffdebuff.timer  = 0;
	}
	private void BuffDebuff() {
		// The effect falls linearly from 1 to 0 over the lifetime. At timer 0.075 the effect is
		// 0.5, so every channel of the buff color is halved, giving an alpha of 0.3.
		float _effect = 1 - (buffdebuff.timer / buffdebuff.lifetime);

		if(_effect <= 0.0f) {
			_effect	= 0.0f;
		}
		Color _addcolor = addColors[ADDCOLOR_BUFF] * _effect;
		SetAddColor(_addcolor);

		buffdebuff.timer += Time.deltaTime;

		// After the lifetime, the add color is reset to the transparent default.
		if(buffdebuff.lifetime <= buffdebuff.timer) {
			BuffDebuffed();
		}
	}
	private void BuffDebuffed() {
		SetAddColor(addColors[ADDCOLOR_DEFUALT]);

		buffdebuff.enable = false;
	}
	#endregion

	public void OnApplyFog(float _rate){
		// The rate is clamped to the 0 to 1 range before being written to _Fog.
		if(_rate < 0.0f){
			_rate = 0.0f;
		}
		else if(_rate > 1.0f){
			_rate = 1.0f;
		}
		SetFogWeight(_rate);
	}

	#region Fade
	private void OnFade(float _duration, FadeDelegate _main, System.Action _callback = null){
		// While this flag is set, Update runs only the fade, and OnDamage and OnBuffDebuff are
		// ignored.
		fadeParams.enable = true;
		fadeParams.duration = _duration;
		fadeParams.main = _main;
		fadeParams.callBack = _callback;
		fadeParams.timer = 0;
		EnableMulColorStatus(MULCOLOR_FADE);
	}
	private void Fade(){
		// The delegate runs once per frame until it returns true, and then Faded runs the callback
		// once and removes the fade bit.
		if(!fadeParams.main()){return;}

		Faded();
	}
	private void Faded(){
		fadeParams.enable = false;
		if(fadeParams.callBack != null){
			fadeParams.callBack();
			fadeParams.callBack = null;
		}
		fadeParams.main = null;
		DisableMulColorStatus(MULCOLOR_FADE);
	}
	#endregion

	#region OnFadeIn, OnFadeWhite, OnFadeWhiteEnd, OnFadeOut
	public void OnFadeIn(float _duration, System.Action _callback = null){
		OnFade(_duration, () => {
			fadeParams.timer += Time.deltaTime;
			// Alpha is timer / duration. With a duration of 0.5, a timer of 0.25 gives alpha 0.5.
			float _alpha = Mathf.Max(0, fadeParams.timer / fadeParams.duration);
			Color _color = new Color(1, 1, 1, 1 * _alpha);
			SetMulColor(_color);

			if(fadeParams.timer < fadeParams.duration){
				return false;
			}

			return true;
		}, _callback);
	}
	public void OnFadeWhite(float _duration, System.Action _callback = null){
		OnFade(_duration, () => {
			fadeParams.timer += Time.deltaTime;
			float _alpha = Mathf.Max(0, fadeParams.timer / fadeParams.duration);
			// The add color's red, green and blue ramp up together from 0 toward 1 while alpha
			// stays at 1.
			Color _color = new Color(1 * _alpha, 1 * _alpha, 1 * _alpha, 1);
			SetAddColor(_color);

			if(fadeParams.timer < fadeParams.duration){
				return false;
			}

			return true;
		}, _callback);
	}
	/// <summary>
	/// Ends the fade at once and runs any pending callback, then sets the add color to black
	/// directly instead of going through the flags.
	/// </summary>
	public void OnFadeWhiteEnd(){
		fadeParams.enable = false;
		if(fadeParams.callBack != null){
			fadeParams.callBack();
			fadeParams.callBack = null;
		}
		fadeParams.main = null;
		SetAddColor(Color.black);
	}
	public void OnFadeOut(float _duration, System.Action _callback = null){
		OnFade(_duration, () => {
			fadeParams.timer += Time.deltaTime;
			// Alpha is 1 - min(1, timer / duration). With a duration of 2, a timer of 0.5 gives
			// 0.75.
			float _alpha = 1 - Mathf.Min(1, fadeParams.timer / fadeParams.duration);
			Color _color = new Color(1, 1, 1, 1 * _alpha);
			SetMulColor(_color);

			if(fadeParams.timer < fadeParams.duration){
				return false;
			}

			return true;
		}, _callback);
	}
	#endregion
	#endregion
}
}
