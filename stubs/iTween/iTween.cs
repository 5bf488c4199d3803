// Stand-in for iTween (the tweening library): each tween is an iTween component on its GameObject
// that runs on the stand-in clock. When its time (after its delay) has passed it sets the end value
// and calls its oncomplete callback: a method name sent to oncompletetarget (or the tweened object)
// with oncompleteparams, or a delegate, as the game passes both. onupdate gets the current value
// each frame. A tween with looptype loop or pingPong runs until it is stopped and never completes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		linear,
		easeOutQuad,
		easeInOutSine
	}

	public enum LoopType
	{
		loop
	}

	private enum Kind
	{
		MoveTo,
		MoveAdd,
		Shake,
		Value
	}

	private static readonly List<iTween> tweens = new List<iTween>();

	private Kind kind;
	private Hashtable args;
	private float time;
	private float delay;
	private string ease;
	private string loop;
	private bool isLocal;
	private bool begun;
	private bool stopped;
	private bool paused;
	private bool reversed;
	private float elapsed;
	private Vector3 fromPosition;
	private Vector3 toPosition;
	private object fromValue;
	private object toValue;

	/// <summary>A table of arguments from name, value pairs.</summary>
	public static Hashtable Hash(params object[] _args)
	{
		Hashtable table = new Hashtable();
		for (int i = 0; i + 1 < _args.Length; i += 2)
		{
			table[_args[i]] = _args[i + 1];
		}
		return table;
	}

	/// <summary>Prepares an object for tweening: nothing to prepare here.</summary>
	public static void Init(GameObject _target)
	{
	}

	/// <summary>Moves to "position" (a Vector3 or Transform) or to the given "x", "y", "z"; "islocal" for the local position.</summary>
	public static void MoveTo(GameObject _target, Hashtable _args)
	{
		Launch(_target, _args, Kind.MoveTo);
	}

	/// <summary>Moves by "amount" (a Vector3) or by the given "x", "y", "z".</summary>
	public static void MoveAdd(GameObject _target, Hashtable _args)
	{
		Launch(_target, _args, Kind.MoveAdd);
	}

	/// <summary>Shakes the position by up to "amount" or "x", "y", "z", less and less, then puts it back.</summary>
	public static void ShakePosition(GameObject _target, Hashtable _args)
	{
		Launch(_target, _args, Kind.Shake);
	}

	/// <summary>Runs a value "from" to "to" (a number, Vector2, Vector3 or Color) and hands it to "onupdate".</summary>
	public static void ValueTo(GameObject _target, Hashtable _args)
	{
		Launch(_target, _args, Kind.Value);
	}

	/// <summary>Stops every tween; none completes.</summary>
	public static void Stop()
	{
		foreach (iTween tween in Live())
		{
			tween.Kill();
		}
	}

	/// <summary>Stops the object's tweens; none completes.</summary>
	public static void Stop(GameObject _target)
	{
		if (_target == null)
		{
			return;
		}
		foreach (iTween tween in _target.GetComponents<iTween>())
		{
			tween.Kill();
		}
	}

	/// <summary>Pauses every tween.</summary>
	public static void Pause()
	{
		foreach (iTween tween in Live())
		{
			tween.paused = true;
		}
	}

	/// <summary>Resumes every paused tween.</summary>
	public static void Resume()
	{
		foreach (iTween tween in Live())
		{
			tween.paused = false;
		}
	}

	private static List<iTween> Live()
	{
		tweens.RemoveAll(t => t == null || t.stopped);
		return new List<iTween>(tweens);
	}

	private static void Launch(GameObject _target, Hashtable _args, Kind _kind)
	{
		if (_target == null || _args == null)
		{
			return;
		}
		Hashtable args = new Hashtable();
		foreach (DictionaryEntry entry in _args)
		{
			args[entry.Key.ToString().ToLowerInvariant()] = entry.Value;
		}
		iTween tween = _target.AddComponent<iTween>();
		tween.kind = _kind;
		tween.args = args;
		tween.time = Number(args["time"], 1f);
		tween.delay = Number(args["delay"], 0f);
		tween.ease = args["easetype"] == null ? "linear" : args["easetype"].ToString().ToLowerInvariant();
		tween.loop = args["looptype"] == null ? "none" : args["looptype"].ToString().ToLowerInvariant();
		tween.isLocal = args["islocal"] is bool && (bool)args["islocal"];
		tweens.Add(tween);
	}

	private void Update()
	{
		// A component added other than by a tween call (a placeholder's GetComponent) has no tween to run.
		if (this.args == null || this.stopped || this.paused)
		{
			return;
		}
		this.elapsed += Time.deltaTime;
		if (!this.begun)
		{
			if (this.elapsed < this.delay)
			{
				return;
			}
			this.elapsed -= this.delay;
			this.begun = true;
			this.Begin();
		}
		bool ended = this.elapsed >= this.time;
		float t = ended ? 1f : this.elapsed / this.time;
		this.Apply(this.reversed ? 1f - t : t, ended && this.loop == "none");
		if (!ended)
		{
			return;
		}
		if (this.loop == "loop" || this.loop == "pingpong")
		{
			this.elapsed = this.time > 0f ? this.elapsed % this.time : 0f;
			if (this.loop == "pingpong")
			{
				this.reversed = !this.reversed;
			}
			return;
		}
		this.Kill();
		this.Call("oncomplete", "oncompletetarget", this.args["oncompleteparams"]);
	}

	private void OnDestroy()
	{
		tweens.Remove(this);
	}

	private void Kill()
	{
		if (this.stopped)
		{
			return;
		}
		this.stopped = true;
		tweens.Remove(this);
		Destroy(this);
	}

	/// <summary>Takes the start and end values when the tween starts (after its delay).</summary>
	private void Begin()
	{
		this.fromPosition = this.isLocal ? this.transform.localPosition : this.transform.position;
		Vector3 given = this.Axes(this.kind == Kind.MoveTo ? this.fromPosition : Vector3.zero);
		switch (this.kind)
		{
			case Kind.MoveTo:
				this.toPosition = given;
				if (this.args["position"] is Vector3)
				{
					this.toPosition = (Vector3)this.args["position"];
				}
				else if (this.args["position"] is Transform)
				{
					Transform place = (Transform)this.args["position"];
					this.toPosition = this.isLocal ? place.localPosition : place.position;
				}
				break;
			case Kind.MoveAdd:
				this.toPosition = this.fromPosition + (this.args["amount"] is Vector3 ? (Vector3)this.args["amount"] : given);
				break;
			case Kind.Shake:
				this.toPosition = this.args["amount"] is Vector3 ? (Vector3)this.args["amount"] : given;
				break;
			case Kind.Value:
				this.fromValue = this.args["from"];
				this.toValue = this.args["to"];
				break;
		}
	}

	/// <summary>The vector with "x", "y", "z" put in where the arguments give them.</summary>
	private Vector3 Axes(Vector3 _vector)
	{
		return new Vector3(Number(this.args["x"], _vector.x), Number(this.args["y"], _vector.y), Number(this.args["z"], _vector.z));
	}

	private void Apply(float _t, bool _final)
	{
		float e = _final ? 1f : Ease(this.ease, _t);
		object value = this.args["onupdateparams"];
		switch (this.kind)
		{
			case Kind.MoveTo:
			case Kind.MoveAdd:
				this.SetPosition(Vector3.LerpUnclamped(this.fromPosition, this.toPosition, e));
				break;
			case Kind.Shake:
				if (_final)
				{
					this.SetPosition(this.fromPosition);
				}
				else
				{
					float left = 1f - _t;
					Vector3 amount = this.toPosition;
					this.SetPosition(this.fromPosition + new Vector3(
						UnityEngine.Random.Range(-amount.x, amount.x) * left,
						UnityEngine.Random.Range(-amount.y, amount.y) * left,
						UnityEngine.Random.Range(-amount.z, amount.z) * left));
				}
				break;
			case Kind.Value:
				value = Interpolate(this.fromValue, this.toValue, e);
				break;
		}
		this.Call("onupdate", "onupdatetarget", value);
	}

	private void SetPosition(Vector3 _position)
	{
		if (this.isLocal)
		{
			this.transform.localPosition = _position;
		}
		else
		{
			this.transform.position = _position;
		}
	}

	/// <summary>Calls a callback argument: a delegate, or a method name sent to the target argument's object (else this one).</summary>
	private void Call(string _key, string _targetKey, object _param)
	{
		object callback = this.args[_key];
		if (callback == null)
		{
			return;
		}
		Action action = callback as Action;
		if (action != null)
		{
			action();
			return;
		}
		Action<object> withParam = callback as Action<object>;
		if (withParam != null)
		{
			withParam(_param);
			return;
		}
		Delegate other = callback as Delegate;
		if (other != null)
		{
			other.DynamicInvoke(other.Method.GetParameters().Length == 0 ? null : new object[] { _param });
			return;
		}
		GameObject target = this.args[_targetKey] as GameObject;
		if ((object)target == null)
		{
			target = this.gameObject;
		}
		if (target != null)
		{
			target.SendMessage(callback.ToString(), _param, SendMessageOptions.DontRequireReceiver);
		}
	}

	private static object Interpolate(object _from, object _to, float _e)
	{
		if (_from is Vector3 && _to is Vector3)
		{
			return Vector3.LerpUnclamped((Vector3)_from, (Vector3)_to, _e);
		}
		if (_from is Vector2 && _to is Vector2)
		{
			return Vector2.LerpUnclamped((Vector2)_from, (Vector2)_to, _e);
		}
		if (_from is Color && _to is Color)
		{
			Color a = (Color)_from;
			Color b = (Color)_to;
			return new Color(a.r + (b.r - a.r) * _e, a.g + (b.g - a.g) * _e, a.b + (b.b - a.b) * _e, a.a + (b.a - a.a) * _e);
		}
		float from = Number(_from, 0f);
		return from + (Number(_to, 0f) - from) * _e;
	}

	private static float Number(object _value, float _default)
	{
		IConvertible number = _value as IConvertible;
		if (number == null || _value is string || _value is bool)
		{
			return _default;
		}
		return number.ToSingle(CultureInfo.InvariantCulture);
	}

	/// <summary>The easing curves the game names (as iTween ease types or strings, and in its camera code); any other name runs linear.</summary>
	private static float Ease(string _name, float _t)
	{
		switch (_name)
		{
			case "easeoutquad":
				return _t * (2f - _t);
			case "easeinoutquad":
				return _t < 0.5f ? 2f * _t * _t : 1f - 2f * (1f - _t) * (1f - _t);
			case "easeoutcubic":
				return 1f - (1f - _t) * (1f - _t) * (1f - _t);
			case "easeinoutcubic":
				return _t < 0.5f ? 4f * _t * _t * _t : 1f - 4f * (1f - _t) * (1f - _t) * (1f - _t);
			case "easeinsine":
				return 1f - Mathf.Cos(_t * Mathf.PI / 2f);
			case "easeoutsine":
				return Mathf.Sin(_t * Mathf.PI / 2f);
			case "easeinoutsine":
				return (1f - Mathf.Cos(_t * Mathf.PI)) / 2f;
			case "easeoutexpo":
				return _t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * _t);
			case "easeincirc":
				return 1f - Mathf.Sqrt(Mathf.Max(0f, 1f - _t * _t));
			case "spring":
				return 1f - Mathf.Cos(_t * Mathf.PI * 2.5f) * (1f - _t) * (1f - _t);
			default:
				return _t;
		}
	}
}
