// Stand-in for the DiskQueue package (not served here): a small working persistent queue of byte[] items kept in a folder on disk.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace DiskQueue
{
	/// <summary>
	/// A queue of byte arrays kept in a folder. The items live in the file <c>data.0</c> as
	/// length-prefixed records; a <c>lock</c> file held open without sharing keeps a second
	/// process (or a second open in this one) out while the queue is open.
	/// </summary>
	public interface IPersistentQueue : IDisposable
	{
		/// <summary>
		/// Opens a session: dequeues and enqueues made in it take effect only on
		/// <see cref="IPersistentQueueSession.Flush"/>.
		/// </summary>
		IPersistentQueueSession OpenSession();
	}

	/// <summary>
	/// A unit of work on the queue. Dequeued items that are not flushed go back to the front
	/// of the queue when the session is disposed; enqueued items that are not flushed are dropped.
	/// </summary>
	public interface IPersistentQueueSession : IDisposable
	{
		void Enqueue(byte[] data);

		/// <summary>Gives the next item, or null when the queue has no more.</summary>
		byte[] Dequeue();

		/// <summary>Commits the dequeues and enqueues made so far in this session to disk.</summary>
		void Flush();
	}

	public class PersistentQueue : IPersistentQueue
	{
		private const string DataFileName = "data.0";
		private const string LockFileName = "lock";

		private readonly string m_path;
		private readonly object m_sync = new object();
		private readonly LinkedList<byte[]> m_items = new LinkedList<byte[]>();
		private FileStream m_lock;

		/// <summary>
		/// Opens (creating if needed) the queue in the folder <paramref name="path"/>; throws
		/// <see cref="IOException"/> when another holder has it open.
		/// </summary>
		public PersistentQueue(string path)
		{
			m_path = Path.GetFullPath(path);
			Directory.CreateDirectory(m_path);
			m_lock = new FileStream(Path.Combine(m_path, LockFileName), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
			Load();
		}

		/// <summary>
		/// Opens the queue in <paramref name="path"/>, retrying while another holder has it
		/// open; throws <see cref="TimeoutException"/> when it is still held after
		/// <paramref name="maxWait"/>.
		/// </summary>
		public static IPersistentQueue WaitFor(string path, TimeSpan maxWait)
		{
			var deadline = DateTime.UtcNow + maxWait;
			while (true)
			{
				try
				{
					return new PersistentQueue(path);
				}
				catch (IOException) when (DateTime.UtcNow < deadline)
				{
					Thread.Sleep(50);
				}
				catch (IOException ex)
				{
					throw new TimeoutException($"Could not open the queue at {path} within {maxWait}", ex);
				}
			}
		}

		public IPersistentQueueSession OpenSession()
		{
			return new Session(this);
		}

		public void Dispose()
		{
			lock (m_sync)
			{
				m_lock?.Dispose();
				m_lock = null;
			}
		}

		private void Load()
		{
			var file = Path.Combine(m_path, DataFileName);
			if (!File.Exists(file))
			{
				return;
			}
			using (var reader = new BinaryReader(File.OpenRead(file)))
			{
				var length = reader.BaseStream.Length;
				while (reader.BaseStream.Position + 4 <= length)
				{
					int size = reader.ReadInt32();
					if (size < 0 || reader.BaseStream.Position + size > length)
					{
						break; // a record cut short by a crash is dropped
					}
					m_items.AddLast(reader.ReadBytes(size));
				}
			}
		}

		/// <summary>Writes all items to a new file and moves it over data.0.</summary>
		private void Save()
		{
			var file = Path.Combine(m_path, DataFileName);
			var temp = file + ".tmp";
			using (var writer = new BinaryWriter(new FileStream(temp, FileMode.Create, FileAccess.Write)))
			{
				foreach (var item in m_items)
				{
					writer.Write(item.Length);
					writer.Write(item);
				}
				writer.Flush();
				((FileStream)writer.BaseStream).Flush(true);
			}
			File.Move(temp, file, true);
		}

		private sealed class Session : IPersistentQueueSession
		{
			private readonly PersistentQueue m_queue;
			private readonly List<byte[]> m_dequeued = new List<byte[]>();
			private readonly List<byte[]> m_enqueued = new List<byte[]>();

			public Session(PersistentQueue queue)
			{
				m_queue = queue;
			}

			public void Enqueue(byte[] data)
			{
				m_enqueued.Add(data ?? throw new ArgumentNullException(nameof(data)));
			}

			public byte[] Dequeue()
			{
				lock (m_queue.m_sync)
				{
					var first = m_queue.m_items.First;
					if (first == null)
					{
						return null;
					}
					m_queue.m_items.RemoveFirst();
					m_dequeued.Add(first.Value);
					return first.Value;
				}
			}

			public void Flush()
			{
				lock (m_queue.m_sync)
				{
					foreach (var item in m_enqueued)
					{
						m_queue.m_items.AddLast(item);
					}
					m_queue.Save();
					m_enqueued.Clear();
					m_dequeued.Clear();
				}
			}

			public void Dispose()
			{
				lock (m_queue.m_sync)
				{
					// Items taken but not committed go back to the front, in their order.
					for (int i = m_dequeued.Count - 1; i >= 0; i--)
					{
						m_queue.m_items.AddFirst(m_dequeued[i]);
					}
					m_dequeued.Clear();
					m_enqueued.Clear();
				}
			}
		}
	}
}
