// Stand-in for System.ServiceModel.NetNamedPipe (not served here): plain stand-in; the binding has no named-pipe transport, so opening a channel on it fails and the telemetry client goes on without its service.
using System.ServiceModel.Channels;

namespace System.ServiceModel
{
	public enum NetNamedPipeSecurityMode
	{
		None = 0,
		Transport = 1,
	}

	/// <summary>
	/// The net.pipe binding. Building a channel factory on it throws
	/// <see cref="PlatformNotSupportedException"/>: the SUT telemetry service it would reach is a
	/// Windows service that is not here.
	/// </summary>
	public class NetNamedPipeBinding : Binding
	{
		public NetNamedPipeBinding() : this(NetNamedPipeSecurityMode.Transport)
		{
		}

		public NetNamedPipeBinding(NetNamedPipeSecurityMode securityMode)
		{
			SecurityMode = securityMode;
		}

		public NetNamedPipeSecurityMode SecurityMode { get; set; }

		public override string Scheme => "net.pipe";

		public override BindingElementCollection CreateBindingElements()
		{
			return new BindingElementCollection { new NamedPipeTransportBindingElement() };
		}

		private sealed class NamedPipeTransportBindingElement : TransportBindingElement
		{
			public override string Scheme => "net.pipe";

			public override BindingElement Clone() => new NamedPipeTransportBindingElement();

			public override bool CanBuildChannelFactory<TChannel>(BindingContext context) => true;

			public override IChannelFactory<TChannel> BuildChannelFactory<TChannel>(BindingContext context)
			{
				throw new PlatformNotSupportedException("The named-pipe (net.pipe) transport is not available here: no SUT telemetry service can be reached.");
			}
		}
	}
}
