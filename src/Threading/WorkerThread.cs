/*
 * Runs WorkRequest objects on background threads through a bounded ring buffer shared under a
 * monitor. PushRequest starts a short-lived Client thread that blocks in PutRequest until a slot
 * is free, so the caller never waits on a full queue. A Worker thread loops on TakeRequest and
 * executes each request it gets. Exit sets each worker's flag, interrupts it, and clears the
 * singleton so the next Instance call builds a fresh channel.
 */
using System.Threading;
using UnityEngine;

namespace Saga.Threading 
{
	public class WorkerThread
	{
		private const int MAX_WORKERS = 1;
		private const int MAX_REQUEST = 16;

		private static WorkerThread instance;

		private Channel channel;
		private int workerThreads;

		private WorkerThread()
		{
			// With MAX_WORKERS at 1, any processor count of one or more clamps to a single worker,
			// and a count below one is raised to one.
			int numWorkers = SystemInfo.processorCount;
			if( numWorkers < 1 ) 
			{
				numWorkers = 1;
			}
			else if( MAX_WORKERS < numWorkers ) 
			{
				numWorkers = MAX_WORKERS;
			}
			
			workerThreads = numWorkers;
		}

		public static WorkerThread Instance
		{
			get
			{
				if(instance == null)
				{
					instance = new WorkerThread();
					instance.Initialize();
				}
				return instance;
			}
		}

		~WorkerThread()
		{
			Exit();
		}

		private void Initialize()
		{
			// Sixteen slots; a seventeenth pending request waits in its Client thread until a
			// worker takes one.
			channel = new Channel(workerThreads, MAX_REQUEST);
			channel.StartWorkers();
		}

		public void PushRequest(WorkRequest _request)
		{
			Client client = new Client(channel, _request);
			client.Start();
		}

		public void Exit()
		{
			if(channel != null)
			{
				channel.ExitWorkers();
				channel = null;
			}
			instance = null;
		}

		private class Channel
		{
			private WorkRequest[] requests;
			private int tail;
			private int head;
			private int count;
			private Worker[] workers;

			public Channel(int _workerThreads, int _maxRequest)
			{
				requests = new WorkRequest[_maxRequest];
				head = tail = count = 0;
				workers = new Worker[_workerThreads];
				for(int i=0; i<workers.Length; i++)
				{
					workers[i] = new Worker(this);
				}
			}

			public void StartWorkers()
			{
				for(int i=0; i<workers.Length; i++)
				{
					workers[i].Start();
				}
			}

			public void ExitWorkers()
			{
				for(int i=0; i<workers.Length; i++)
				{
					workers[i].Exit();
				}
			}

			public void PutRequest(WorkRequest _request)
			{
				Monitor.Enter(requests);
				try
				{
					// While all slots are filled the producer waits; PulseAll in finally wakes
					// both waiting producers and consumers after every change.
					while(requests.Length <= count)
					{
						Monitor.Wait(requests);
					}
					requests[tail] = _request;
					// Wraps around the array: with 16 slots, tail 15 advances to 0.
					tail = (tail + 1) % requests.Length;
					count++;
				}
				catch(ThreadInterruptedException)
				{
				}
				finally
				{
					Monitor.PulseAll(requests);
					Monitor.Exit(requests);
				}
			}
			
			public WorkRequest TakeRequest()
			{
				Monitor.Enter(requests);

				WorkRequest result = null;
				try
				{
					while(count <= 0)
					{
						Monitor.Wait(requests);
					}
					
					result = requests[head];
					// Clearing the slot drops the buffer's reference to the taken request.
					requests[head] = null;
					head = (head + 1) % requests.Length;
					count--;
				}
				catch(ThreadInterruptedException)
				{
				}
				finally
				{
					Monitor.PulseAll(requests);
					Monitor.Exit(requests);
				}

				// An interrupt while waiting leaves result null, which the worker skips before
				// checking its exit flag.
				return result;
			}
		}

		private class Client
		{
			private Thread thread;
			private Channel channnel;
			private WorkRequest request;

			public Client(Channel _channel, WorkRequest _request)
			{
				thread = new Thread(Run);
				channnel = _channel;
				request = _request;
			}

			public void Run()
			{
				channnel.PutRequest(request);
			}

			public void Start()
			{
				thread.Start();
			}
		}

		private class Worker
		{
			private Thread thread;
			private Channel channel;
			private bool isExit;
			
			public Worker(Channel _channel)
			{
				thread = new Thread(Run);
				channel = _channel;
			}

			public void Run()
			{
				while(true)
				{
					if(isExit)
					{
						return;
					}

					try
					{
						WorkRequest request = channel.TakeRequest();
						if(request == null)
						{
							continue;
						}

						request.Execute();
					}
					catch(System.Exception e)
					{
						// Exceptions from a request are logged so the worker thread keeps looping.
						Debug.LogException(e);
					}
				}
			}

			public void Start()
			{
				thread.Start();
			}

			/// <summary>
			/// The flag is checked between requests; the interrupt wakes a worker waiting in TakeRequest.
			/// </summary>
			public void Exit()
			{
				isExit = true;
				thread.Interrupt();
			}
		}	// Worker
	}
}
