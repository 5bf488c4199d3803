// Stand-in for Unity's Animator and legacy Animation: they hold parameters and the current state;
// an animator's state finishes on the next frame (normalizedTime reaches 1), a legacy Animation's
// clip lasts its length; nothing is animated. Where the
// game's logic rests on an animator controller (its animation events, state behaviours and
// transitions), the controller is described in the Resources folder (AnimatorStateMachine) and
// runs on the engine clock.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public class AnimationClip : Object
	{
		public float length = 1f;
		public float frameRate = 30f;
		public bool legacy;
		public WrapMode wrapMode;
	}

	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Loop = 2,
		PingPong = 4,
		ClampForever = 8
	}

	public class RuntimeAnimatorController : Object
	{
		public AnimationClip[] animationClips = new AnimationClip[0];

		/// <summary>The states the controller's asset describes; null for a blank controller.</summary>
		internal StandIn.AnimatorStateMachine stateMachine;
	}

	public class AnimatorOverrideController : RuntimeAnimatorController
	{
	}

	public abstract class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator _animator, AnimatorStateInfo _stateInfo, int _layerIndex) { }
		public virtual void OnStateUpdate(Animator _animator, AnimatorStateInfo _stateInfo, int _layerIndex) { }
		public virtual void OnStateExit(Animator _animator, AnimatorStateInfo _stateInfo, int _layerIndex) { }
		public virtual void OnStateMove(Animator _animator, AnimatorStateInfo _stateInfo, int _layerIndex) { }
		public virtual void OnStateEnter(Animator _animator, AnimatorStateInfo _stateInfo, int _layerIndex, Experimental.Director.AnimatorControllerPlayable _controller) { }
		public virtual void OnStateUpdate(Animator _animator, AnimatorStateInfo _stateInfo, int _layerIndex, Experimental.Director.AnimatorControllerPlayable _controller) { }
		public virtual void OnStateExit(Animator _animator, AnimatorStateInfo _stateInfo, int _layerIndex, Experimental.Director.AnimatorControllerPlayable _controller) { }
	}

	public struct AnimatorStateInfo
	{
		internal string stateName;
		internal string statePath;
		internal float time;
		internal float stateLength;
		internal bool stateLoop;

		public int fullPathHash { get { return Animator.StringToHash("Base Layer." + (this.statePath ?? this.stateName)); } }
		public int shortNameHash { get { return Animator.StringToHash(this.stateName ?? string.Empty); } }
		public int nameHash { get { return this.fullPathHash; } }
		public float normalizedTime { get { return this.time; } }
		public float length { get { return this.stateLength > 0f ? this.stateLength : 1f; } }
		public bool loop { get { return this.stateLoop; } }
		public float speed { get { return 1f; } }

		public bool IsName(string _name)
		{
			return _name == this.stateName || _name == "Base Layer." + this.stateName || (this.statePath != null && (_name == this.statePath || _name == "Base Layer." + this.statePath));
		}

		public bool IsTag(string _tag)
		{
			// Always false in this stub, so no state matches a tag; Unity compares the tag the
			// state is given in the controller.
			return false;
		}
	}

	public struct AnimatorClipInfo
	{
		public AnimationClip clip { get; internal set; }
		/// <summary>
		/// Fixed at 1 here; Unity reports the clip's blend weight, which is below 1 during a blend.
		/// </summary>
		public float weight { get { return 1f; } }
	}

	public enum AnimatorControllerParameterType
	{
		Float = 1,
		Int = 3,
		Bool = 4,
		Trigger = 9
	}

	public class AnimatorControllerParameter
	{
		public string name { get; set; }
		public AnimatorControllerParameterType type { get; set; }
		public int nameHash { get { return Animator.StringToHash(this.name); } }
	}

	public enum AnimatorCullingMode
	{
		AlwaysAnimate,
		CullUpdateTransforms,
		CullCompletely
	}

	public enum AnimatorUpdateMode
	{
		Normal,
		AnimatePhysics,
		UnscaledTime
	}

	public class Animator : Behaviour
	{
		private readonly Dictionary<string, object> values = new Dictionary<string, object>();
		private readonly Dictionary<string, AnimatorControllerParameterType> kinds = new Dictionary<string, AnimatorControllerParameterType>();
		private readonly Dictionary<Type, StateMachineBehaviour> behaviours = new Dictionary<Type, StateMachineBehaviour>();
		private string state = "Entry";
		private int stateFrame;

		public RuntimeAnimatorController runtimeAnimatorController = new RuntimeAnimatorController();
		public float speed = 1f;
		public bool applyRootMotion;
		public AnimatorCullingMode cullingMode;
		public AnimatorUpdateMode updateMode;

		/// <summary>
		/// Fixed at 1 here; Unity returns the number of layers the controller has.
		/// </summary>
		public int layerCount { get { return 1; } }

		public AnimatorControllerParameter[] parameters
		{
			get { return this.kinds.Select(k => new AnimatorControllerParameter { name = k.Key, type = k.Value }).ToArray(); }
		}

		/// <summary>Unity's hash of a name: CRC-32 of its UTF-8 bytes.</summary>
		public static int StringToHash(string _name)
		{
			uint crc = 0xFFFFFFFF;
			foreach (byte b in Encoding.UTF8.GetBytes(_name ?? string.Empty))
			{
				crc ^= b;
				for (int k = 0; k < 8; k++)
				{
					crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
				}
			}
			return (int)~crc;
		}

		/// <summary>The running states of a controller with a state machine; null for a blank one.</summary>
		private StandIn.AnimatorPlayer player;

		internal StandIn.AnimatorPlayer Player
		{
			get
			{
				StandIn.AnimatorStateMachine machine = this.runtimeAnimatorController != null ? this.runtimeAnimatorController.stateMachine : null;
				if (machine == null && this.gameObject != null)
				{
					// A blank controller: the controller that objects with this object's view use, if one is described.
					machine = StandIn.AnimatorStateMachine.ForObject(this.gameObject);
					if (machine != null)
					{
						this.runtimeAnimatorController = new RuntimeAnimatorController { name = machine.Name, stateMachine = machine, animationClips = machine.Clips() };
					}
				}
				if (machine == null)
				{
					this.player = null;
				}
				else if (this.player == null || this.player.Machine != machine)
				{
					this.player = new StandIn.AnimatorPlayer(this, machine);
				}
				return this.player;
			}
		}

		private void Enter(string _state)
		{
			this.state = _state;
			this.stateFrame = Time.frameCount;
		}

		public void Play(string _stateName)
		{
			this.Play(_stateName, 0, 0f);
		}

		public void Play(string _stateName, int _layer)
		{
			this.Play(_stateName, _layer, 0f);
		}

		public void Play(string _stateName, int _layer, float _normalizedTime)
		{
			if (this.Player != null)
			{
				this.Player.Play(_stateName, _normalizedTime);
				return;
			}
			this.Enter(_stateName);
		}

		/// <summary>
		/// Only restarts the frame count and keeps the current state, unlike Unity, which plays the
		/// state that has this hash.
		/// </summary>
		public void Play(int _stateNameHash)
		{
			this.stateFrame = Time.frameCount;
		}

		public void Play(int _stateNameHash, int _layer, float _normalizedTime)
		{
			this.stateFrame = Time.frameCount;
		}

		/// <summary>
		/// Switches at once with no blend, unlike Unity, which fades over the transition duration.
		/// </summary>
		public void CrossFade(string _stateName, float _transitionDuration)
		{
			this.Play(_stateName);
		}

		public void CrossFade(string _stateName, float _transitionDuration, int _layer)
		{
			this.Play(_stateName, _layer);
		}

		public void Rebind()
		{
			if (this.Player != null)
			{
				this.Player.Play(this.Player.Machine.DefaultState, 0f);
				return;
			}
			this.Enter("Entry");
		}

		/// <summary>
		/// As Unity's animator when its object is deactivated: it drops its state and parameters, and
		/// starts again from the default state when the object is active again.
		/// </summary>
		internal void ResetOnDeactivate()
		{
			this.values.Clear();
			this.player = null;
			this.Enter("Entry");
		}

		/// <summary>Advances the controller's states by _deltaTime (the engine does it each frame).</summary>
		public void Update(float _deltaTime)
		{
			if (this.Player != null)
			{
				this.Player.Tick(_deltaTime * this.speed);
			}
		}

		public void StartPlayback()
		{
		}

		public void StopPlayback()
		{
		}

		/// <summary>
		/// Always false here, since this stub never blends between states.
		/// </summary>
		public bool IsInTransition(int _layerIndex)
		{
			return false;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int _layerIndex)
		{
			if (this.Player != null)
			{
				return this.Player.StateInfo();
			}
			// With no state machine, the time is the number of frames since the state was entered,
			// not a fraction of the clip. One frame after Play it reads 1.
			return new AnimatorStateInfo { stateName = this.state, time = Math.Max(0, Time.frameCount - this.stateFrame) };
		}

		/// <summary>
		/// Returns the current state here; Unity returns the state being blended into, or a default
		/// value when there is no transition.
		/// </summary>
		public AnimatorStateInfo GetNextAnimatorStateInfo(int _layerIndex)
		{
			return this.GetCurrentAnimatorStateInfo(_layerIndex);
		}

		public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int _layerIndex)
		{
			if (this.Player != null)
			{
				return new[] { new AnimatorClipInfo { clip = this.Player.CurrentClip() } };
			}
			return new[] { new AnimatorClipInfo { clip = new AnimationClip { name = this.state } } };
		}

		/// <summary>
		/// Creates the behaviour on first request even when no state lists it, unlike Unity, which
		/// returns null when the controller has no behaviour of that type.
		/// </summary>
		public T GetBehaviour<T>() where T : StateMachineBehaviour
		{
			return (T)this.Behaviour(typeof(T));
		}

		/// <summary>The controller's behaviour of that type: one instance per animator, shared by the states that list it.</summary>
		internal StateMachineBehaviour Behaviour(Type _type)
		{
			StateMachineBehaviour b;
			if (!this.behaviours.TryGetValue(_type, out b))
			{
				b = (StateMachineBehaviour)ScriptableObject.CreateInstance(_type);
				this.behaviours[_type] = b;
			}
			return b;
		}

		public T[] GetBehaviours<T>() where T : StateMachineBehaviour
		{
			// Always one element here; Unity returns every matching behaviour, or an empty array.
			return new[] { this.GetBehaviour<T>() };
		}

		private void SetParameter(string _name, object _value, AnimatorControllerParameterType _kind)
		{
			this.values[_name] = _value;
			this.kinds[_name] = _kind;
		}

		private T GetParameter<T>(string _name)
		{
			object v;
			return this.values.TryGetValue(_name, out v) && v is T ? (T)v : default(T);
		}

		/// <summary>
		/// A trigger re-enters a state: the stand-in names it after the trigger, or, with a state
		/// machine, takes the trigger's transition at the next animation update.
		/// </summary>
		public void SetTrigger(string _name)
		{
			this.SetParameter(_name, true, AnimatorControllerParameterType.Trigger);
			if (this.Player != null)
			{
				return;
			}
			this.Enter(_name);
		}

		internal bool ConsumeTrigger(string _name)
		{
			if (!this.GetParameter<bool>(_name) || !this.kinds.ContainsKey(_name) || this.kinds[_name] != AnimatorControllerParameterType.Trigger)
			{
				return false;
			}
			this.values[_name] = false;
			return true;
		}

		/// <summary>
		/// Sets no parameter here, unlike Unity, where the hash names the same trigger as its
		/// string.
		/// </summary>
		public void SetTrigger(int _id)
		{
			this.stateFrame = Time.frameCount;
		}

		public void ResetTrigger(string _name)
		{
			this.SetParameter(_name, false, AnimatorControllerParameterType.Trigger);
		}

		public void ResetTrigger(int _id)
		{
		}

		public void SetBool(string _name, bool _value)
		{
			this.SetParameter(_name, _value, AnimatorControllerParameterType.Bool);
		}

		/// <summary>
		/// The value is stored under "#" plus the id, so the name-based getters do not see it. In
		/// Unity a parameter's hash and its name reach the same value.
		/// </summary>
		public void SetBool(int _id, bool _value)
		{
			this.SetParameter("#" + _id, _value, AnimatorControllerParameterType.Bool);
		}

		public bool GetBool(string _name)
		{
			return this.GetParameter<bool>(_name);
		}

		public bool GetBool(int _id)
		{
			return this.GetParameter<bool>("#" + _id);
		}

		public void SetFloat(string _name, float _value)
		{
			this.SetParameter(_name, _value, AnimatorControllerParameterType.Float);
		}

		public void SetFloat(int _id, float _value)
		{
			this.SetParameter("#" + _id, _value, AnimatorControllerParameterType.Float);
		}

		public float GetFloat(string _name)
		{
			return this.GetParameter<float>(_name);
		}

		public void SetInteger(string _name, int _value)
		{
			this.SetParameter(_name, _value, AnimatorControllerParameterType.Int);
		}

		public void SetInteger(int _id, int _value)
		{
			this.SetParameter("#" + _id, _value, AnimatorControllerParameterType.Int);
		}

		public int GetInteger(string _name)
		{
			return this.GetParameter<int>(_name);
		}
	}

	public class AnimationState
	{
		public string name { get; set; }
		public float speed { get; set; } = 1f;
		public float time { get; set; }
		public float normalizedTime { get; set; }
		public float length { get { return this.clip != null ? this.clip.length : 1f; } }
		public WrapMode wrapMode { get; set; }
		public AnimationClip clip { get; set; }
	}

	public class Animation : Behaviour, IEnumerable<AnimationState>
	{
		private readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		private string playing;
		private float playTime;

		public AnimationClip clip;
		public bool playAutomatically = true;
		public WrapMode wrapMode;

		/// <summary>A played clip lasts its length on the engine clock.</summary>
		public bool isPlaying
		{
			get { return this.playing != null && Time.time < this.playTime + this[this.playing].length; }
		}

		public AnimationState this[string _name]
		{
			get
			{
				AnimationState s;
				if (!this.states.TryGetValue(_name, out s))
				{
					s = new AnimationState { name = _name, clip = this.clip != null && this.clip.name == _name ? this.clip : new AnimationClip { name = _name } };
					this.states[_name] = s;
				}
				return s;
			}
		}

		public bool IsPlaying(string _name)
		{
			return this.isPlaying && this.playing == _name;
		}

		public bool Play()
		{
			return this.Play(this.clip == null ? "default" : this.clip.name);
		}

		public bool Play(string _animation)
		{
			this.playing = _animation;
			this.playTime = Time.time;
			// Always true here; Unity returns false when there is no clip with that name.
			return true;
		}

		public bool Play(PlayMode _mode)
		{
			return this.Play();
		}

		public void CrossFade(string _animation)
		{
			this.Play(_animation);
		}

		public void CrossFade(string _animation, float _fadeLength)
		{
			this.Play(_animation);
		}

		public void Stop()
		{
			this.playing = null;
		}

		public void Stop(string _name)
		{
			if (this.playing == _name)
			{
				this.playing = null;
			}
		}

		/// <summary>
		/// Does nothing here; Unity applies the current animation state to the object.
		/// </summary>
		public void Sample()
		{
		}

		/// <summary>
		/// Counts only the states looked up through the indexer, not the clips the component holds.
		/// </summary>
		public int GetClipCount()
		{
			return this.states.Count;
		}

		public IEnumerator<AnimationState> GetEnumerator()
		{
			return this.states.Values.ToList().GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}
	}

	public enum PlayMode
	{
		StopSameLayer = 0,
		StopAll = 4
	}

	/// <summary>
	/// A class here, unlike Unity, where Keyframe is a struct. Changing a key from the keys array
	/// therefore changes the curve.
	/// </summary>
	[Serializable]
	public class Keyframe
	{
		public float time;
		public float value;

		public Keyframe(float _time, float _value)
		{
			this.time = _time;
			this.value = _value;
		}
	}

	/// <summary>Piecewise-linear evaluation between its keys.</summary>
	[Serializable]
	public class AnimationCurve
	{
		public Keyframe[] keys;

		public AnimationCurve(params Keyframe[] _keys)
		{
			this.keys = _keys ?? new Keyframe[0];
		}

		public int length { get { return this.keys.Length; } }

		public float Evaluate(float _time)
		{
			if (this.keys.Length == 0)
			{
				return 0f;
			}
			Keyframe[] k = this.keys.OrderBy(x => x.time).ToArray();
			if (_time <= k[0].time)
			{
				return k[0].value;
			}
			for (int i = 1; i < k.Length; i++)
			{
				if (_time <= k[i].time)
				{
					float span = k[i].time - k[i - 1].time;
					float t = span <= 0f ? 1f : (_time - k[i - 1].time) / span;
					return Mathf.LerpUnclamped(k[i - 1].value, k[i].value, t);
				}
			}
			return k[k.Length - 1].value;
		}

		public static AnimationCurve Linear(float _timeStart, float _valueStart, float _timeEnd, float _valueEnd)
		{
			return new AnimationCurve(new Keyframe(_timeStart, _valueStart), new Keyframe(_timeEnd, _valueEnd));
		}

		public static AnimationCurve EaseInOut(float _timeStart, float _valueStart, float _timeEnd, float _valueEnd)
		{
			// Here this is the same straight line as Linear; Unity's version eases in and out with
			// flat tangents.
			return Linear(_timeStart, _valueStart, _timeEnd, _valueEnd);
		}
	}

	public class AnimationEvent
	{
		public string functionName;
		public float time;
		public int intParameter;
		public float floatParameter;
		public string stringParameter;
		public Object objectReferenceParameter;
	}
}

namespace UnityEngine.Experimental.Director
{
	/// <summary>The playable of an animator controller, passed to state behaviours (Unity 5 era).</summary>
	public class AnimatorControllerPlayable
	{
	}
}
