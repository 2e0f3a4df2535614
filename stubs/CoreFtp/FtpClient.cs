// Stand-in for the CoreFtp package (not served here): an FTP client with the members the project calls; the served FluentFTP does the protocol work.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CoreFtp.Enum;
using CoreFtp.Infrastructure;
using CoreFtp.Infrastructure.Extensions;
using FluentFTP;

namespace CoreFtp
{
	public class FtpClientConfiguration
	{
		public string Host { get; set; }
		public int Port { get; set; } = 21;
		public string Username { get; set; }
		public string Password { get; set; }
		public FtpTransferMode Mode { get; set; } = FtpTransferMode.Binary;
		public int TimeoutSeconds { get; set; } = 120;
	}

	public interface IFtpClient : IDisposable
	{
		bool IsConnected { get; }
		bool IsAuthenticated { get; }
		void Configure(FtpClientConfiguration configuration);
		Task LoginAsync();
		Task LogOutAsync();
		Task ChangeWorkingDirectoryAsync(string directory);
		Task<IReadOnlyCollection<FtpNodeInformation>> ListAllAsync();
		Task<Stream> OpenFileReadStreamAsync(string fileName);
	}

	/// <summary>
	/// Each <see cref="LoginAsync"/> opens a new connection with the current configuration, so a
	/// client that was logged out or disposed can be configured and logged in again.
	/// FluentFTP's protocol errors and timeouts come out as <see cref="FtpException"/>; socket
	/// and I/O errors pass through.
	/// </summary>
	public class FtpClient : IFtpClient
	{
		private FtpClientConfiguration m_configuration = new FtpClientConfiguration();
		private AsyncFtpClient m_client;
		private string m_workingDirectory = "/";

		public bool IsConnected => m_client != null && m_client.IsConnected;

		public bool IsAuthenticated => m_client != null && m_client.IsAuthenticated;

		public string WorkingDirectory => m_workingDirectory;

		public void Configure(FtpClientConfiguration configuration)
		{
			m_configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
		}

		public async Task LoginAsync()
		{
			CloseClient();
			var timeout = Math.Max(m_configuration.TimeoutSeconds, 1) * 1000;
			var config = new FtpConfig
			{
				ConnectTimeout = timeout,
				ReadTimeout = timeout,
				DataConnectionConnectTimeout = timeout,
				DataConnectionReadTimeout = timeout,
				DownloadDataType = DataType,
				ListingDataType = FtpDataType.ASCII,
			};
			m_client = new AsyncFtpClient(m_configuration.Host, m_configuration.Username ?? "anonymous", m_configuration.Password ?? string.Empty, m_configuration.Port, config);
			await Run(() => m_client.Connect()).ConfigureAwait(false);
			m_workingDirectory = await Run(() => m_client.GetWorkingDirectory()).ConfigureAwait(false);
		}

		public async Task LogOutAsync()
		{
			if (m_client != null && m_client.IsConnected)
			{
				await Run(() => m_client.Disconnect()).ConfigureAwait(false);
			}
			CloseClient();
		}

		/// <summary>
		/// Changes the working directory: a path starting with '/' is absolute, any other is taken
		/// from the current one. A directory the server refuses gives
		/// <see cref="FtpException"/> "Directory non existent or syntax error".
		/// </summary>
		public async Task ChangeWorkingDirectoryAsync(string directory)
		{
			EnsureConnected();
			var target = m_workingDirectory.CombineAsUriWith(directory);
			try
			{
				await m_client.SetWorkingDirectory(target).ConfigureAwait(false);
			}
			catch (FluentFTP.Exceptions.FtpCommandException ex)
			{
				throw new FtpException("Directory non existent or syntax error", ex);
			}
			catch (FluentFTP.Exceptions.FtpException ex)
			{
				throw new FtpException(ex.Message, ex);
			}
			m_workingDirectory = await Run(() => m_client.GetWorkingDirectory()).ConfigureAwait(false);
		}

		/// <summary>Lists the files, directories and links of the working directory.</summary>
		public async Task<IReadOnlyCollection<FtpNodeInformation>> ListAllAsync()
		{
			EnsureConnected();
			var items = await Run(() => m_client.GetListing(m_workingDirectory)).ConfigureAwait(false);
			return items.Select(item => new FtpNodeInformation
			{
				Name = item.Name,
				NodeType = item.Type == FtpObjectType.Directory ? FtpNodeType.Directory
					: item.Type == FtpObjectType.Link ? FtpNodeType.SymbolicLink
					: FtpNodeType.File,
				Size = item.Size,
				DateModified = item.Modified,
			}).ToList().AsReadOnly();
		}

		/// <summary>Opens a download of <paramref name="fileName"/> (relative to the working directory); closing the stream ends the transfer.</summary>
		public async Task<Stream> OpenFileReadStreamAsync(string fileName)
		{
			EnsureConnected();
			var path = m_workingDirectory.CombineAsUriWith(fileName);
			return await Run(() => m_client.OpenRead(path, DataType, 0, true)).ConfigureAwait(false);
		}

		public void Dispose()
		{
			CloseClient();
		}

		private FtpDataType DataType => m_configuration.Mode == FtpTransferMode.Ascii ? FtpDataType.ASCII : FtpDataType.Binary;

		private void EnsureConnected()
		{
			if (!IsConnected)
			{
				throw new FtpException("Not connected to an FTP server");
			}
		}

		private void CloseClient()
		{
			m_client?.Dispose();
			m_client = null;
		}

		private static async Task Run(Func<Task> action)
		{
			await Run(async () => { await action().ConfigureAwait(false); return true; }).ConfigureAwait(false);
		}

		private static async Task<T> Run<T>(Func<Task<T>> action)
		{
			try
			{
				return await action().ConfigureAwait(false);
			}
			catch (FluentFTP.Exceptions.FtpException ex)
			{
				throw new FtpException(ex.Message, ex);
			}
			catch (TimeoutException ex)
			{
				throw new FtpException(ex.Message, ex);
			}
		}
	}
}
