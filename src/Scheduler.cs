using System.Collections.Generic;

namespace Saga
{
	/// <summary>
	/// Something run once per frame by the Scheduler.
	/// </summary>
	public interface IScheduler
	{
		void Run();
	}

	/// <summary>
	/// Runs its registered schedulers each time Run is called (once a frame, by the battle).
	/// </summary>
	public class Scheduler : Singleton<Scheduler>
	{
		private readonly List<IScheduler> schedulers = new List<IScheduler>();

		public void AddScheduler(IScheduler _scheduler)
		{
			if (_scheduler != null && !this.schedulers.Contains(_scheduler))
			{
				this.schedulers.Add(_scheduler);
			}
		}

		public void RemoveScheduler(IScheduler _scheduler)
		{
			this.schedulers.Remove(_scheduler);
		}

		/// <summary>Unregisters every scheduler (the battle that registered them is over).</summary>
		public void RemoveUpdate()
		{
			this.schedulers.Clear();
		}

		/// <summary>Runs each scheduler once; one removed during the run is not run afterwards.</summary>
		public void Run()
		{
			foreach (IScheduler scheduler in this.schedulers.ToArray())
			{
				if (this.schedulers.Contains(scheduler))
				{
					scheduler.Run();
				}
			}
		}
	}
}
