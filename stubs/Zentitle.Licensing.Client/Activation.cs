// Stand-in for the Zentitle licensing client (not served here): the licence server always refuses, so the activation stays not activated and every request fails as a refusal.
using System.Collections.Generic;
using System.Threading.Tasks;
using Zentitle.Licensing.Client.Api;
using Zentitle.Licensing.Client.Exceptions;

namespace Zentitle.Licensing.Client
{
	public enum ActivationState
	{
		NotActivated = 0,
		Active = 1,
		Valid = 2,
	}

	public class ActivationFeature
	{
		public string Key { get; set; }

		/// <summary>1 when the feature is enabled.</summary>
		public int Active { get; set; }
	}

	public class ActivationEntitlement
	{
		public string Id { get; set; }
	}

	public class ActivationInfo
	{
		public string Id { get; set; }
		public string SeatId { get; set; }
		public ActivationMode Mode { get; set; }
		public ActivationEntitlement Entitlement { get; set; }
		public IEnumerable<ActivationFeature> Features { get; set; } = new List<ActivationFeature>();
	}

	/// <summary>Where the licensing client finds its product and licence server.</summary>
	public class ActivationOptions
	{
		public string ProductId { get; set; }
		public string TenantId { get; set; }
		public string LicensingApiUrl { get; set; }
		public string TenantRsaKeyModulus { get; set; }
	}

	public interface IActivation
	{
		ActivationState State { get; }
		ActivationInfo Info { get; }
		IEnumerable<ActivationFeature> Features { get; }
		Task ActivateWithCode(string activationCode);
		Task PullRemoteState();
		Task Deactivate();
		Task<string> DeactivateOffline();
		Task ActivateOffline(string offlineActivationResponseToken);
		Task RefreshLeaseOffline(string offlineRefreshToken);
		Task<string> GenerateOfflineActivationRequestToken(string activationCode);
	}

	/// <summary>
	/// The activation of this product. The licence server behind this stand-in refuses every
	/// request: online and offline activations and lease refreshes fail with
	/// <see cref="LicensingApiException{ApiError}"/>, and deactivating, which needs an
	/// activation, fails with <see cref="IllegalActivationOperationException"/>.
	/// </summary>
	public class Activation : IActivation
	{
		private const string RefusedCode = "activation.refused";
		private const string RefusedDetails = "The licence server refused the request: no licence is available.";

		public Activation(ActivationOptions options)
		{
			Options = options;
		}

		public ActivationOptions Options { get; }

		public ActivationState State { get; } = ActivationState.NotActivated;

		public ActivationInfo Info { get; } = new ActivationInfo { Mode = ActivationMode.None };

		public IEnumerable<ActivationFeature> Features => Info.Features;

		public Task ActivateWithCode(string activationCode) => Refuse();

		public Task PullRemoteState() => Refuse();

		public Task ActivateOffline(string offlineActivationResponseToken) => Refuse();

		public Task RefreshLeaseOffline(string offlineRefreshToken) => Refuse();

		public Task<string> GenerateOfflineActivationRequestToken(string activationCode) => Refuse<string>();

		public Task Deactivate()
		{
			return Task.FromException(new IllegalActivationOperationException("The product is not activated."));
		}

		public Task<string> DeactivateOffline()
		{
			return Task.FromException<string>(new IllegalActivationOperationException("The product is not activated."));
		}

		private static Task Refuse() => Refuse<bool>();

		private static Task<T> Refuse<T>()
		{
			return Task.FromException<T>(new LicensingApiException<ApiError>(RefusedDetails, 403,
				new ApiError { ErrorCode = RefusedCode, Details = RefusedDetails }));
		}
	}
}

namespace Zentitle.Licensing.Client.Api
{
	public enum ActivationMode
	{
		None = 0,
		OnlineLicense = 1,
		OfflineLicense = 2,
	}

	/// <summary>The error body the licence server answers a refused request with.</summary>
	public class ApiError
	{
		public string ErrorCode { get; set; }
		public string Details { get; set; }
	}
}

namespace Zentitle.Licensing.Client.Exceptions
{
	using System;

	public class LicensingApiException<TResult> : Exception
	{
		public LicensingApiException(string message, int statusCode, TResult result) : base(message)
		{
			StatusCode = statusCode;
			Result = result;
		}

		public int StatusCode { get; }
		public TResult Result { get; }
	}

	/// <summary>Thrown for an operation the activation's present state does not allow.</summary>
	public class IllegalActivationOperationException : Exception
	{
		public IllegalActivationOperationException(string message) : base(message)
		{
		}
	}
}
