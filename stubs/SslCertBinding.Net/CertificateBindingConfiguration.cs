// Stand-in for the SslCertBinding.Net package (not served here): plain stand-in; HTTP.sys certificate bindings are Windows' own, so the bindings live in this process's memory only.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;

namespace SslCertBinding.Net
{
	public class CertificateBinding
	{
		public CertificateBinding(string certificateThumbprint, StoreName certificateStoreName, IPEndPoint ipPort, Guid appId)
			: this(certificateThumbprint, certificateStoreName.ToString(), ipPort, appId)
		{
		}

		public CertificateBinding(string certificateThumbprint, string certificateStoreName, IPEndPoint ipPort, Guid appId)
		{
			Thumbprint = certificateThumbprint ?? throw new ArgumentNullException(nameof(certificateThumbprint));
			StoreName = certificateStoreName;
			IpPort = ipPort ?? throw new ArgumentNullException(nameof(ipPort));
			AppId = appId;
		}

		public string Thumbprint { get; }
		public string StoreName { get; }
		public IPEndPoint IpPort { get; }
		public Guid AppId { get; }
	}

	public interface ICertificateBindingConfiguration
	{
		/// <summary>The bindings on <paramref name="ipPort"/>, or all bindings when it is null.</summary>
		CertificateBinding[] Query(IPEndPoint ipPort = null);

		/// <summary>Adds the binding, or replaces the one on the same endpoint; true when one was replaced.</summary>
		bool Bind(CertificateBinding binding);

		void Delete(IPEndPoint endPoint);
	}

	public class CertificateBindingConfiguration : ICertificateBindingConfiguration
	{
		private static readonly Dictionary<IPEndPoint, CertificateBinding> s_bindings = new Dictionary<IPEndPoint, CertificateBinding>();

		public CertificateBinding[] Query(IPEndPoint ipPort = null)
		{
			lock (s_bindings)
			{
				return ipPort == null
					? s_bindings.Values.ToArray()
					: s_bindings.TryGetValue(ipPort, out var binding) ? new[] { binding } : Array.Empty<CertificateBinding>();
			}
		}

		public bool Bind(CertificateBinding binding)
		{
			if (binding == null)
			{
				throw new ArgumentNullException(nameof(binding));
			}
			lock (s_bindings)
			{
				bool replaced = s_bindings.ContainsKey(binding.IpPort);
				s_bindings[binding.IpPort] = binding;
				return replaced;
			}
		}

		public void Delete(IPEndPoint endPoint)
		{
			lock (s_bindings)
			{
				s_bindings.Remove(endPoint);
			}
		}
	}
}
