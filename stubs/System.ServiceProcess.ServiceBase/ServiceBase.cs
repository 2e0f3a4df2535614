// Stand-in for the Windows service control manager's ServiceBase (a host, Windows-only in the served package): Run starts the services' OnStart and calls OnStop on Stop, Ctrl+C or SIGTERM.
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;

namespace System.ServiceProcess
{
	public class ServiceBase : Component
	{
		private readonly ManualResetEventSlim m_stopped = new ManualResetEventSlim(false);
		private int m_state; // 0 not started, 1 running, 2 stopped

		public string ServiceName { get; set; }
		public bool AutoLog { get; set; } = true;
		public bool CanStop { get; set; } = true;
		public bool CanPauseAndContinue { get; set; }
		public bool CanHandlePowerEvent { get; set; }

		protected virtual void OnStart(string[] args)
		{
		}

		protected virtual void OnStop()
		{
		}

		/// <summary>Stops the service: runs <see cref="OnStop"/> once and lets <see cref="Run(ServiceBase[])"/> return.</summary>
		public void Stop()
		{
			if (Interlocked.Exchange(ref m_state, 2) != 2)
			{
				try
				{
					OnStop();
				}
				finally
				{
					Log("stopped");
					m_stopped.Set();
				}
			}
		}

		public static void Run(ServiceBase service)
		{
			Run(new[] { service });
		}

		/// <summary>
		/// Starts each service with the program's command-line arguments and blocks until every
		/// one has stopped: by its own <see cref="Stop"/>, or by Ctrl+C or SIGTERM, which stop
		/// them all.
		/// </summary>
		public static void Run(ServiceBase[] services)
		{
			if (services == null || services.Length == 0)
			{
				throw new ArgumentException("No services to run", nameof(services));
			}
			var args = Environment.GetCommandLineArgs().Skip(1).ToArray();

			void StopAll()
			{
				foreach (var service in services)
				{
					if (service.CanStop)
					{
						service.Stop();
					}
				}
			}

			ConsoleCancelEventHandler onCancel = (sender, e) =>
			{
				e.Cancel = true;
				ThreadPool.QueueUserWorkItem(_ => StopAll());
			};
			Console.CancelKeyPress += onCancel;
			using (PosixSignalRegistration.Create(PosixSignal.SIGTERM, context =>
			{
				context.Cancel = true;
				ThreadPool.QueueUserWorkItem(_ => StopAll());
			}))
			{
				try
				{
					foreach (var service in services)
					{
						service.Start(args);
					}
					foreach (var service in services)
					{
						service.m_stopped.Wait();
					}
				}
				finally
				{
					Console.CancelKeyPress -= onCancel;
				}
			}
		}

		private void Start(string[] args)
		{
			if (Interlocked.CompareExchange(ref m_state, 1, 0) == 0)
			{
				OnStart(args);
				Log("started");
			}
		}

		private void Log(string what)
		{
			if (AutoLog)
			{
				Console.WriteLine($"Service {ServiceName} {what}.");
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				m_stopped.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
