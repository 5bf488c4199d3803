using System;
using System.Collections;


namespace Saga
{
	/// <summary>
	/// タスク管理クラス.
	/// </summary>
	public class Task<TResult> : IEnumerator, IEndTask<TResult>
	{
		/// <summary>
		/// タスクランナー.
		/// </summary>
		readonly TaskRunner taskRunner;

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		/// <param name="_callback">コルーチンのコールバック.</param>
		public Task(FirstMethod<TResult> _callback) 
			: this(new TaskRoutineFirst<TResult>(_callback), new TaskRunner()) {}
		
		/// <summary>
		/// コンストラクタ.
		/// </summary>
		/// <param name="_routine">コルーチン配列.</param>
		Task(TaskRoutine _routine, TaskRunner _runner)
		{
			// Every task built from one ContinueWith chain shares this runner, so enumerating any
			// of them drives the whole chain from its first step.
			this.taskRunner = _runner;
			this.taskRunner.AddTask(_routine);
		}

		/// <summary>
		/// エラー.
		/// </summary>
		public Exception Error{get{return this.taskRunner.Error;}}

		/// <summary>
		/// エラー状態か.
		/// </summary>
		public bool IsError{get {return this.taskRunner.IsError;}}

		/// <summary>
		/// キューカレントポインタ.
		/// </summary>
		public object Current{get {return this.taskRunner.Current;}}

		/// <summary>
		/// タスクをリセットする.
		/// </summary>
		public void Reset()
		{
			this.taskRunner.Reset();
		}

		/// <summary>
		/// 現在のタスクが終了していたら次のタスクに進める.
		/// </summary>
		public bool MoveNext()
		{
			return this.taskRunner.MoveNext();
		}

		/// <summary>
		/// タスクを追加する.
		/// </summary>
		public Task<TNextResult> ContinueWith<TNextResult>(ContinueMethod<TResult, TNextResult> _method)
		{
			// The previous step's result is not read here; the continuation reads it only when its
			// coroutine is created, after that step has finished.
			var result = this.taskRunner.LastTask as ITaskRoutineResult<TResult>;
			var nextTask = new TaskRoutineContinue<TResult, TNextResult>(result, _method);
			return new Task<TNextResult>(nextTask, this.taskRunner);
		}

		/// <summary>
		/// 最後に実行するタスクを登録.
		/// </summary>
		/// <param name="_method">最終タスク.</param>
		public IEndTask<TResult> ContinueWith(LastMethod<TResult> _method)
		{
			var result = this.taskRunner.LastTask as ITaskRoutineResult<TResult>;
			this.taskRunner.AddTask(new TaskRoutineLast<TResult>(result, _method));
			return this;
		}

		/// <summary>
		/// タスク終了通知.
		/// </summary>
		/// <date>2015/05/19</date>
		public IEndTask<TResult> OnComplete(Action<Task<TResult>> _endTask)
		{
			// Handlers fire when the chain ends, whether it finished, failed or had no steps, so
			// check IsError inside them. Each call adds another handler.
			this.taskRunner.CompleteEvent += () => {
				if(_endTask != null)	_endTask(this);
			};
			return this;
		}

		/// <summary>
		/// コールバック.
		/// </summary>
		public delegate IEnumerator ContinueMethod<T, U>(T _res, Action<U> _callback);

		/// <summary>
		/// コールバック.
		/// </summary>
		public delegate IEnumerator FirstMethod<T>(Action<T> _callback);

		/// <summary>
		/// コールバック.
		/// </summary>
		public delegate IEnumerator LastMethod<T>(T _param);
	}

	/// <summary>
	/// 非同期処理を行うクラス.
	/// </summary>
	abstract class TaskRoutine : IEnumerator
	{
		/// <summary>
		/// コルーチン.
		/// </summary>
		IEnumerator routine;

		/// <summary>
		/// コルーチンの取得コールバック.
		/// </summary>
		protected GetCoroutine GetRoutine;

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		protected TaskRoutine(){}
		
		/// <summary>
		/// エラーの保持.
		/// </summary>
		public Exception Error {get; private set;}

		/// <summary>
		/// エラーの有無を判定.
		/// </summary>
		public bool IsError	{get {return Error != null;}}

		/// <summary>
		/// 終了判定.
		/// </summary>
		public bool IsEnd	{get; private set;}

		/// <summary>
		/// Eneumerator.Current実装.
		/// </summary>
		public object Current {get {return Routine.Current;}}

		/// <summary>
		/// リセット.
		/// </summary>
		public void Reset()
		{
			// Coroutines written as C# iterator blocks throw NotSupportedException on Reset.
			Routine.Reset();
		}

		/// <summary>
		/// Eneumerator.MoveNext実装.
		/// </summary>
		/// <returns>次のListが存在する場合はtrue、存在しない場合はfalse.</returns>
		public bool MoveNext()
		{
			// 終了ならtrue.

			if (IsEnd)	return true;
			
			// A finished routine keeps reporting true; only an error makes this return false, so
			// the runner tests IsEnd rather than the return value.
			var isNext = false;
			try
			{
				// Creating the routine also happens inside this try, so an exception from the
				// delegate is stored as Error instead of being thrown.
				isNext = Routine.MoveNext();
			}
			catch (Exception err)
			{
				Error = err;
			}

			if (IsError)	return false;

			IsEnd = !isNext;

			return true;
		}

		IEnumerator Routine
		{
			get
			{
				// The routine is created lazily so a continuation reads the result its predecessor
				// set through the callback; creating it earlier would capture default(TResult).
				if (routine == null)
					routine = GetRoutine();
				return routine;
			}
		}

		protected delegate IEnumerator GetCoroutine();
	}

	/// <summary>
	/// 最初に呼ばれる処理.
	/// </summary>
	sealed class TaskRoutineFirst<TResult> : TaskRoutine, ITaskRoutineResult<TResult>
	{
		TResult result;
		
		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public TaskRoutineFirst(Task<TResult>.FirstMethod<TResult> _method)
		{
			// If the coroutine never calls the callback, Result stays default(TResult).
			GetRoutine = () => _method(res => result = res);
		}

		/// <summary>
		/// 取得結果.
		/// </summary>
		public TResult Result {get {return result;}}
	}

	/// <summary>
	/// 最後に呼ばれる処理.
	/// </summary>
	sealed class TaskRoutineLast<TResult> : TaskRoutine
	{
		/// <summary>
		/// コンストラクタ.
		/// </summary>
		/// <param name="_method">メソッド.</param>
		public TaskRoutineLast(ITaskRoutineResult<TResult> _prevRoutine, Task<TResult>.LastMethod<TResult> _method)
		{
			GetRoutine = () => _method(_prevRoutine.Result);
		}
	}

	/// <summary>
	/// 最後に呼ばれる継続処理.
	/// </summary>
	sealed class TaskRoutineContinue<TParam, TResult> : TaskRoutine, ITaskRoutineResult<TResult>
	{
		TResult result;
		
		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public TaskRoutineContinue(ITaskRoutineResult<TParam> _prevRoutine, Task<TParam>.ContinueMethod<TParam, TResult> _method)
		{
			GetRoutine = () => _method(_prevRoutine.Result, res => result = res);
		}

		/// <summary>
		/// 取得結果.
		/// </summary>
		public TResult Result {get {return result;}}
	}

	/// <summary>
	/// 管理クラス.
	/// </summary>
	class TaskRunner : IEnumerator
	{
		/// <summary>
		/// Starts with an empty handler so it can be invoked without a null check.
		/// </summary>
		public event Action CompleteEvent = () => {};

		/// <summary>
		/// タスクイテレータ.
		/// </summary>
		System.Collections.Generic.IEnumerator<TaskRoutine> taskIterator;

		/// <summary>
		/// タスクリスト.
		/// </summary>
		readonly System.Collections.Generic.List<TaskRoutine> taskList = new System.Collections.Generic.List<TaskRoutine>();

		public TaskRunner (){}

		/// <summary>
		/// エラーの有無を判定.
		/// </summary>
		public bool IsError {get {return Error != null;}}

		/// <summary>
		/// エラー.
		/// </summary>
		public Exception Error{get; private set;}

		/// <summary>
		/// タスク保持数.
		/// </summary>
		public int TaskCount{get{return taskList.Count;}}

		/// <summary>
		/// 最後に追加されたタスク.
		/// </summary>
		public TaskRoutine LastTask{get{return taskList.Count > 0 ? taskList[taskList.Count - 1] : null;}}

		/// <summary>
		/// タスクを追加する.
		/// </summary>
		public void AddTask(TaskRoutine _task)
		{
			// Adding after enumeration has begun invalidates the List enumerator made in Start, so
			// the chain must be complete before the first MoveNext.
			this.taskList.Add(_task);
		}

		/// <summary>
		/// カレントを取得.
		/// </summary>
		public object Current
		{
			get
			{
				// Null before the first MoveNext.
				return taskIterator == null ? null : taskIterator.Current.Current;
			}
		}

		/// <summary>
		/// タスクをリセット.
		/// </summary>
		public void Reset()
		{
			taskIterator.Current.Reset();
		}

		/// <summary>
		/// タスクの終了判定.
		/// </summary>
		public bool MoveNext()
		{
			if (taskIterator == null && !Start())
			{
				CompleteEvent();
				return false;
			}

			var currentTask = taskIterator.Current;
			currentTask.MoveNext();

			// An error stops the chain here, and later routines never run.
			if (currentTask.IsError)
			{
				Error = currentTask.Error;
				CompleteEvent();
				return false;
			}

			// This only positions the next routine; its first step runs on the following MoveNext,
			// so each routine boundary costs one extra step.
			if (currentTask.IsEnd && !taskIterator.MoveNext())
			{
				CompleteEvent();
				return false;
			}

			return true;
		}

		/// <summary>
		/// タスクの実行開始.
		/// </summary>
		bool Start()
		{
			if (taskList.Count <= 0)	return false;
			
			// Listを元にイテレータを作成.
			taskIterator = taskList.GetEnumerator();

			// 最初のイテレータに進める.
			return taskIterator.MoveNext();
		}
	}
}
