// The stand-in's animator controllers with states (no Unity type): a .controller asset with content
// describes its states, and an Animator that has such a controller plays them on the engine clock.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine.StandIn
{
	/// <summary>
	/// An animator controller's layer 0. The art is blank, so the controllers the game's logic
	/// rests on are described in the Resources folder, one per view class whose objects use it:
	/// Animators/&lt;full class name&gt;.controller. A blank animator on an object that carries a
	/// component of such a class plays that controller. The file is JSON:
	/// <code>
	/// { "default": "wait",
	///   "states": [ { "name": "attack", "path": "Attack.attack" (optional, the full path under the
	///                 base layer), "length": 1.0 (seconds), "loop": false, "next": "wait" (taken
	///                 when a state that does not loop ends; without it the state holds),
	///                 "events": [ { "time": 0.5, "function": "OnAttackHit", "int": 1 (optional, the
	///                 event's parameter; also "float", "string") } ] (animation events, seconds
	///                 into the clip, sent to the components of the animator's GameObject),
	///                 "behaviours": [ "Namespace.StateBehaviourClass" ] } ],
	///   "transitions": [ { "from": "any" or a state name, "trigger": "onAttack", "to": "attack" } ] }
	/// </code>
	/// Each state's clip has the state's name and length.
	/// </summary>
	internal sealed class AnimatorStateMachine
	{
		internal sealed class State
		{
			public string Name;
			public string Path;
			public float Length = 1f;
			public bool Loop;
			public string Next;
			public List<AnimationEvent> Events = new List<AnimationEvent>();
			public List<Type> Behaviours = new List<Type>();
		}

		internal sealed class Transition
		{
			public string From;
			public string Trigger;
			public string To;
		}

		private static readonly Dictionary<Type, AnimatorStateMachine> byClass = new Dictionary<Type, AnimatorStateMachine>();

		public string Name { get; private set; }

		public string DefaultState { get; private set; }

		/// <summary>The controller described for a class of a component on _object, or null.</summary>
		public static AnimatorStateMachine ForObject(GameObject _object)
		{
			foreach (Component c in _object.ComponentList.ToArray())
			{
				if (Object.IsNull(c) || Placeholders.IsEngineType(c.GetType()))
				{
					continue;
				}
				AnimatorStateMachine machine;
				Type type = c.GetType();
				if (!byClass.TryGetValue(type, out machine))
				{
					string file = Engine.ResourcesPath == null ? null : System.IO.Path.Combine(Engine.ResourcesPath, "Animators", type.FullName + ".controller");
					machine = file != null && System.IO.File.Exists(file) ? Parse(System.IO.File.ReadAllText(file)) : null;
					if (machine != null)
					{
						machine.Name = type.FullName;
					}
					byClass[type] = machine;
				}
				if (machine != null)
				{
					return machine;
				}
			}
			return null;
		}

		public Dictionary<string, State> States { get; } = new Dictionary<string, State>();

		public List<Transition> Transitions { get; } = new List<Transition>();

		public static AnimatorStateMachine Parse(string _json)
		{
			AnimatorStateMachine machine = new AnimatorStateMachine();
			using (JsonDocument document = JsonDocument.Parse(_json))
			{
				JsonElement root = document.RootElement;
				foreach (JsonElement s in root.GetProperty("states").EnumerateArray())
				{
					State state = new State { Name = s.GetProperty("name").GetString() };
					JsonElement value;
					if (s.TryGetProperty("path", out value))
					{
						state.Path = value.GetString();
					}
					if (s.TryGetProperty("length", out value))
					{
						state.Length = (float)value.GetDouble();
					}
					if (s.TryGetProperty("loop", out value))
					{
						state.Loop = value.GetBoolean();
					}
					if (s.TryGetProperty("next", out value))
					{
						state.Next = value.GetString();
					}
					if (s.TryGetProperty("events", out value))
					{
						foreach (JsonElement e in value.EnumerateArray())
						{
							AnimationEvent animationEvent = new AnimationEvent
							{
								time = (float)e.GetProperty("time").GetDouble(),
								functionName = e.GetProperty("function").GetString(),
							};
							JsonElement parameter;
							if (e.TryGetProperty("int", out parameter))
							{
								animationEvent.intParameter = parameter.GetInt32();
							}
							if (e.TryGetProperty("float", out parameter))
							{
								animationEvent.floatParameter = (float)parameter.GetDouble();
							}
							if (e.TryGetProperty("string", out parameter))
							{
								animationEvent.stringParameter = parameter.GetString();
							}
							state.Events.Add(animationEvent);
						}
					}
					if (s.TryGetProperty("behaviours", out value))
					{
						foreach (JsonElement b in value.EnumerateArray())
						{
							Type type = FindType(b.GetString());
							if (type == null)
							{
								throw new InvalidOperationException("animator controller: no state behaviour class " + b.GetString());
							}
							state.Behaviours.Add(type);
						}
					}
					machine.States[state.Name] = state;
				}
				JsonElement transitions;
				if (root.TryGetProperty("transitions", out transitions))
				{
					foreach (JsonElement t in transitions.EnumerateArray())
					{
						string from = t.GetProperty("from").GetString();
						machine.Transitions.Add(new Transition
						{
							From = from == "any" ? null : from,
							Trigger = t.GetProperty("trigger").GetString(),
							To = t.GetProperty("to").GetString(),
						});
					}
				}
				machine.DefaultState = root.GetProperty("default").GetString();
			}
			return machine;
		}

		/// <summary>A state by its name or its full path (with or without "Base Layer.").</summary>
		public State Find(string _name)
		{
			if (_name == null)
			{
				return null;
			}
			if (_name.StartsWith("Base Layer."))
			{
				_name = _name.Substring("Base Layer.".Length);
			}
			State state;
			if (this.States.TryGetValue(_name, out state))
			{
				return state;
			}
			return this.States.Values.FirstOrDefault(s => s.Path == _name);
		}

		public AnimationClip[] Clips()
		{
			return this.States.Values.Select(s => new AnimationClip { name = s.Name, length = s.Length }).ToArray();
		}

		private static Type FindType(string _name)
		{
			return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(_name)).FirstOrDefault(t => t != null);
		}
	}

	/// <summary>
	/// One animator's run through its controller's states. The default state is entered at the
	/// first update; Play and triggers take effect at the next update, as in Unity.
	/// </summary>
	internal sealed class AnimatorPlayer
	{
		private readonly Animator animator;
		private AnimatorStateMachine.State current;
		private float time;
		private bool entered;
		private AnimatorStateMachine.State pending;
		private float pendingNormalizedTime;

		public AnimatorPlayer(Animator _animator, AnimatorStateMachine _machine)
		{
			this.animator = _animator;
			this.Machine = _machine;
			this.current = _machine.Find(_machine.DefaultState);
		}

		public AnimatorStateMachine Machine { get; }

		public void Play(string _state, float _normalizedTime)
		{
			AnimatorStateMachine.State state = this.Machine.Find(_state);
			if (state == null)
			{
				Debug.LogWarning("Animator.Play: no state " + _state);
				return;
			}
			this.pending = state;
			this.pendingNormalizedTime = _normalizedTime;
		}

		public AnimatorStateInfo StateInfo()
		{
			return new AnimatorStateInfo
			{
				stateName = this.current.Name,
				statePath = this.current.Path,
				time = this.current.Length > 0f ? this.time / this.current.Length : 1f,
				stateLength = this.current.Length,
				stateLoop = this.current.Loop,
			};
		}

		public AnimationClip CurrentClip()
		{
			return new AnimationClip { name = this.current.Name, length = this.current.Length };
		}

		/// <summary>One animation update: a state asked for, a trigger's transition, then the clip advances by _deltaTime.</summary>
		public void Tick(float _deltaTime)
		{
			if (!this.entered)
			{
				this.entered = true;
				this.Switch(this.current, 0f, false);
			}
			if (this.pending != null)
			{
				AnimatorStateMachine.State state = this.pending;
				this.pending = null;
				this.Switch(state, this.pendingNormalizedTime * state.Length, true);
			}
			foreach (AnimatorStateMachine.Transition transition in this.Machine.Transitions)
			{
				if ((transition.From == null || transition.From == this.current.Name) && this.animator.ConsumeTrigger(transition.Trigger))
				{
					this.Switch(this.Machine.Find(transition.To), 0f, true);
					break;
				}
			}

			AnimatorStateMachine.State playing = this.current;
			float before = this.time;
			this.time += _deltaTime;
			if (_deltaTime > 0f)
			{
				this.RaiseEvents(playing, before, this.time);
			}
			if (this.current != playing)
			{
				return;
			}
			AnimatorStateInfo info = this.StateInfo();
			foreach (Type type in playing.Behaviours)
			{
				StateMachineBehaviour behaviour = this.animator.Behaviour(type);
				this.Safely(() => behaviour.OnStateUpdate(this.animator, info, 0));
				this.Safely(() => behaviour.OnStateUpdate(this.animator, info, 0, null));
			}
			if (this.current == playing && !playing.Loop && playing.Next != null && this.time >= playing.Length)
			{
				this.Switch(this.Machine.Find(playing.Next), 0f, true);
			}
		}

		private void Switch(AnimatorStateMachine.State _state, float _time, bool _exitCurrent)
		{
			if (_state == null)
			{
				return;
			}
			if (_exitCurrent)
			{
				AnimatorStateInfo exitInfo = this.StateInfo();
				foreach (Type type in this.current.Behaviours)
				{
					StateMachineBehaviour behaviour = this.animator.Behaviour(type);
					this.Safely(() => behaviour.OnStateExit(this.animator, exitInfo, 0));
					this.Safely(() => behaviour.OnStateExit(this.animator, exitInfo, 0, null));
				}
			}
			this.current = _state;
			this.time = _time;
			AnimatorStateInfo info = this.StateInfo();
			foreach (Type type in _state.Behaviours)
			{
				StateMachineBehaviour behaviour = this.animator.Behaviour(type);
				this.Safely(() => behaviour.OnStateEnter(this.animator, info, 0));
				this.Safely(() => behaviour.OnStateEnter(this.animator, info, 0, null));
			}
		}

		/// <summary>Sends the events of the clip time passed, (_from, _to], to the animator's GameObject; a looping clip repeats them.</summary>
		private void RaiseEvents(AnimatorStateMachine.State _state, float _from, float _to)
		{
			if (_state.Events.Count == 0 || _state.Length <= 0f)
			{
				return;
			}
			float cycleStart = _state.Loop ? (float)Math.Floor(_from / _state.Length) * _state.Length : 0f;
			for (float start = cycleStart; start < _to; start += _state.Length)
			{
				foreach (AnimationEvent e in _state.Events)
				{
					float at = start + e.time;
					if (at > _from && at <= _to)
					{
						this.Send(e);
						if (this.current != _state)
						{
							return;
						}
					}
				}
				if (!_state.Loop)
				{
					break;
				}
			}
		}

		/// <summary>Calls the event's function on the components that have it, with the parameter its type takes.</summary>
		private void Send(AnimationEvent _event)
		{
			GameObject go = this.animator.gameObject;
			foreach (Component c in go.ComponentList.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				MethodInfo method = mb != null && !Object.IsNull(mb) ? Messages.Find(mb.GetType(), _event.functionName) : null;
				if (method == null)
				{
					continue;
				}
				ParameterInfo[] parameters = method.GetParameters();
				object argument = null;
				if (parameters.Length == 1)
				{
					Type type = parameters[0].ParameterType;
					argument = type == typeof(int) ? (object)_event.intParameter
						: type == typeof(float) ? (object)_event.floatParameter
						: type == typeof(string) ? (object)_event.stringParameter
						: type == typeof(AnimationEvent) ? (object)_event
						: _event.objectReferenceParameter;
				}
				Messages.Call(mb, _event.functionName, argument);
			}
		}

		private void Safely(Action _action)
		{
			try
			{
				_action();
			}
			catch (Exception e)
			{
				Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
			}
		}
	}
}
