using System;

namespace Saga
{
	/// <summary>
	/// A task chain that has its last step: only completion handlers can be added to it.
	/// </summary>
	public interface IEndTask<TResult>
	{
		IEndTask<TResult> OnComplete(Action<Task<TResult>> _endTask);
	}

	/// <summary>
	/// A task step that yields a result for the next step.
	/// </summary>
	public interface ITaskRoutineResult<TResult>
	{
		TResult Result { get; }
	}
}
