/*
 * Declares the certificate object types as a class hierarchy with no state of their own.
 * CertificateModel derives from BaseObjectModel, and ApplicationCertificateModel,
 * HttpsCertificateModel and UserCredentialCertificateModel derive from it.
 * EccApplicationCertificateModel, RsaMinApplicationCertificateModel and
 * RsaSha256ApplicationCertificateModel derive from ApplicationCertificateModel, and the
 * curve-specific models derive from EccApplicationCertificateModel. Every class uses the same pair
 * of constructors. The parameterless one forwards typed nulls to the template constructor, which
 * passes the template up the chain. The attribute on each class ties it to a numeric type
 * definition in the OPC UA namespace.
 */
using System.Xml.Serialization;
using NormeTra.UaBase;
using NormeTra.UaServer;

namespace NormeTra.UaServer
{
	/// <summary>
	/// Defines a certificate.
	/// </summary>
	[UaTypeDefinitionAttribute(NodeId=12556, 
	    NamespaceUri="http://opcfoundation.org/UA/")]
	public class CertificateModel : BaseObjectModel
	{
		#region public constructors 
		/// <summary>
		/// The casts to this class's own type and to DummyArgument make the call bind to the
		/// template constructor below, with both arguments null.
		/// </summary>
		public CertificateModel () : 
			this((CertificateModel)null, (DummyArgument)null)
		{
		}

		/// <summary>
		/// The template goes to BaseObjectModel's constructor with a null second argument, so the
		/// base constructor receives it before this body runs.
		/// </summary>
		public CertificateModel(
			CertificateModel template, 
			DummyArgument dummy = null) : base(template, null)
		{
			// Nothing follows this check, so a null template and a real one leave this level in
			// the same state.
			if (template == null)
			{
				return;
			}
		}
		#endregion

		#region public Properties
		#endregion
	}

	/// <summary>
	/// Defines a application certificate.
	/// </summary>
	[UaTypeDefinitionAttribute(NodeId=12557, 
	    NamespaceUri="http://opcfoundation.org/UA/")]
	public class ApplicationCertificateModel : CertificateModel
	{
		#region public constructors 
		/// <summary>
		/// A new instance runs this constructor, then the template constructor below with null,
		/// then CertificateModel's template constructor with null.
		/// </summary>
		public ApplicationCertificateModel () : 
			this((ApplicationCertificateModel)null, (DummyArgument)null)
		{
		}

		/// <summary>
		/// An ApplicationCertificateModel template converts implicitly to CertificateModel, so
		/// base(template, null) binds to CertificateModel's template constructor.
		/// </summary>
		public ApplicationCertificateModel(
			ApplicationCertificateModel template, 
			DummyArgument dummy = null) : base(template, null)
		{
			if (template == null)
			{
				return;
			}
		}
		#endregion

		#region public Properties
		#endregion
	}

	/// <summary>
	/// Defines an application certificate.
	/// </summary>
	[UaTypeDefinitionAttribute(NodeId=23537, 
	    NamespaceUri="http://opcfoundation.org/UA/")]
	public class EccApplicationCertificateModel : ApplicationCertificateModel
	{
		#region public constructors 
		/// <summary>
		/// A default EccApplicationCertificateModel passes null through the template constructors
		/// of ApplicationCertificateModel and CertificateModel in turn.
		/// </summary>
		public EccApplicationCertificateModel () : 
			this((EccApplicationCertificateModel)null, (DummyArgument)null)
		{
		}

		/// <summary>
		/// The template is upcast to ApplicationCertificateModel on its way to the base
		/// constructor; no member of this class is read from it.
		/// </summary>
		public EccApplicationCertificateModel(
			EccApplicationCertificateModel template, 
			DummyArgument dummy = null) : base(template, null)
		{
			if (template == null)
			{
				return;
			}
		}
		#endregion

		#region public Properties
		#endregion
	}

	/// <summary>
	/// Defines an application certificate.
	/// </summary>
	[UaTypeDefinitionAttribute(NodeId=23540, 
	    NamespaceUri="http://opcfoundation.org/UA/")]
	public class EccBrainpoolP256r1ApplicationCertificateModel : 
		EccApplicationCertificateModel
	{
		#region public constructors 
		/// <summary>
		/// This model and the five curve-specific models after it derive directly from
		/// EccApplicationCertificateModel and differ only in their type attribute.
		/// </summary>
		public EccBrainpoolP256r1ApplicationCertificateModel () : 
			this((EccBrainpoolP256r1ApplicationCertificateModel)null, (DummyArgument)null)
		{
		}

		/// <summary>
		/// The template passes up through the Ecc, application and base certificate constructors
		/// before this body runs.
		/// </summary>
		public EccBrainpoolP256r1ApplicationCertificateModel(
			EccBrainpoolP256r1ApplicationCertificateModel template, 
			DummyArgument dummy = null) : base(template, null)
		{
			if (template == null)
			{
				return;
			}
		}
		#endregion

		#region public Properties
		#endregion
	}

	/// <summary>
	/// Defines an application certificate.
	/// </summary>
	[UaTypeDefinitionAttribute(NodeId=23541, 
	    NamespaceUri="http://opcfoundation.org/UA/")]
	public class EccBrainpoolP384r1ApplicationCertificateModel : 
		EccApplicationCertificateModel
	{
		#region public constructors 
		public EccBrainpoolP384r1ApplicationCertificateModel () : 
			this((EccBrainpoolP384r1ApplicationCertificateModel)null, (DummyArgument)null)
		{
		}

		/// <summary>
		/// Same chain as the other curve models: the template goes to
		/// EccApplicationCertificateModel's template constructor.
		/// </summary>
		public EccBrainpoolP384r1ApplicationCertificateModel(
			EccBrainpoolP384r1ApplicationCertificateModel template, 
			DummyArgument dummy = null) : base(template, null)
		{
			if (template == null)
			{
				return;
			}
		}
		#endregion

		#region public Properties
		#endregion
	}

	/// <summary>
	/// Defines an application certificate.
	/// </summary>
	[UaTypeDefinitionAttribute(NodeId=23542, 
	    NamespaceUri="http://opcfoundation.org/UA/")]
	public class EccCurve25519ApplicationCertificateModel : 
		EccApplicationCertificateModel
	{
		#region public constructors 
		public EccCurve25519ApplicationCertificateModel () : 
			this((EccCurve25519ApplicationCertificateModel)null, (DummyArgument)null)
		{
		}

		/// <summary>
		/// The template is handed up unchanged; this level reads nothing from it.
		/// </summary>
		public EccCurve25519ApplicationCertificateModel(
			EccCurve25519ApplicationCertificateModel template, 
			DummyArgument dummy = null) : base(template, null)
		{
			if (template == null)
			{
				return;
			}
		}
		#endregion

		#region public Properties
		#endregion
	}

	/// <summary>
	/// Defines an application certificate.
	/// </summary>
	[UaTypeDefinitionAttribute(NodeId=23543, 
	    NamespaceUri="http://opcfoundation.org/UA/")]
	public class EccCurve448ApplicationCertificateModel : 
		EccApplicationCertificateModel
	{
		#region public constructors 
		public EccCurve448ApplicationCertificateModel () : 
			this((EccCurve448ApplicationCertificateModel)null, (DummyArgument)null)
		{
		}

		/// <summary>
		/// A null template falls through every level of the chain to the early return here.
		/// </summary>
		public EccCurve448ApplicationCertificateModel(
			EccCurve448ApplicationCertificateModel template, 
			DummyArgument dummy = null) : base(template, null)
		{
			if (template == null)
			{
				return;
			}
		}
		#endregion

		#region public Properties
		#endregion
	}

	/// <summary>
	/// Defines an application certificate.
	/// </summary>
	[UaTypeDefinitionAttribute(NodeId=23538, 
	    NamespaceUri="http://opcfoundation.org/UA/")]
	public class EccNistP256ApplicationCertificateModel : 
		EccApplicationCertificateModel
	{
		#region public constructors 
		public EccNistP256ApplicationCertificateModel () : 
			this((EccNistP256ApplicationCertificateModel)null, (DummyArgument)null)
		{
		}

		/// <summary>
		/// The base call binds to EccApplicationCertificateModel's two-argument constructor through
		/// the implicit upcast of the template.
		/// </summary>
		public EccNistP256ApplicationCertificateModel(
			EccNistP256ApplicationCertificateModel template, 
			DummyArgument dummy = null) : base(template, null)
		{
			if (template == null)
			{
				return;
			}
		}
		#endregion

		#region public Properties
		#endregion
	}

	/// <summary>
	/// Defines an application certificate.
	/// </summary>
	[UaTypeDefinitionAttribute(NodeId=23539, 
	    NamespaceUri="http://opcfoundation.org/UA/")]
	public class EccNistP384ApplicationCertificateModel : 
		EccApplicationCertificateModel
	{
		#region public constructors 
		public EccNistP384ApplicationCertificateModel () : 
			this((EccNistP384ApplicationCertificateModel)null, (DummyArgument)null)
		{
		}

		/// <summary>
		/// As with the other curve models, construction with a template and without one ends in the
		/// same state at this level.
		/// </summary>
		public EccNistP384ApplicationCertificateModel(
			EccNistP384ApplicationCertificateModel template, 
			DummyArgument dummy = null) : base(template, null)
		{
			if (template == null)
			{
				return;
			}
		}
		#endregion

		#region public Properties
		#endregion
	}

	/// <summary>
	/// Defines an application certificate.
	/// </summary>
	[UaTypeDefinitionAttribute(NodeId=12559, 
	    NamespaceUri="http://opcfoundation.org/UA/")]
	public class RsaMinApplicationCertificateModel : 
		ApplicationCertificateModel
	{
		#region public constructors 
		/// <summary>
		/// RsaMinApplicationCertificateModel derives from ApplicationCertificateModel directly,
		/// outside the Ecc branch, so its chain is one level shorter than the curve models'.
		/// </summary>
		public RsaMinApplicationCertificateModel () : 
			this((RsaMinApplicationCertificateModel)null, (DummyArgument)null)
		{
		}

		public RsaMinApplicationCertificateModel(
			RsaMinApplicationCertificateModel template, 
			DummyArgument dummy = null) : base(template, null)
		{
			if (template == null)
			{
				return;
			}
		}
		#endregion

		#region public Properties
		#endregion
	}

	/// <summary>
	/// Defines an application certificate.
	/// </summary>
	[UaTypeDefinitionAttribute(NodeId=12560, 
	    NamespaceUri="http://opcfoundation.org/UA/")]
	public class RsaSha256ApplicationCertificateModel : 
		ApplicationCertificateModel
	{
		#region public constructors 
		public RsaSha256ApplicationCertificateModel () : 
			this((RsaSha256ApplicationCertificateModel)null, (DummyArgument)null)
		{
		}

		/// <summary>
		/// The template is upcast to ApplicationCertificateModel and passed on; this class adds no
		/// fields.
		/// </summary>
		public RsaSha256ApplicationCertificateModel(
			RsaSha256ApplicationCertificateModel template, 
			DummyArgument dummy = null) : base(template, null)
		{
			if (template == null)
			{
				return;
			}
		}
		#endregion

		#region public Properties
		#endregion
	}

	/// <summary>
	/// Defines a HTTPS certificate used by a connection to a HTTPS end-point.
	/// </summary>
	[UaTypeDefinitionAttribute(NodeId=12558, 
	    NamespaceUri="http://opcfoundation.org/UA/")]
	public class HttpsCertificateModel : CertificateModel
	{
		#region public constructors 
		/// <summary>
		/// HttpsCertificateModel sits beside ApplicationCertificateModel as a direct
		/// CertificateModel subtype, so nothing from the application branch is in its chain.
		/// </summary>
		public HttpsCertificateModel () : 
			this((HttpsCertificateModel)null, (DummyArgument)null)
		{
		}

		public HttpsCertificateModel(
			HttpsCertificateModel template, 
			DummyArgument dummy = null) : base(template, null)
		{
			if (template == null)
			{
				return;
			}
		}
		#endregion

		#region public Properties
		#endregion
	}

	/// <summary>
	/// Defines a user credential certificate.
	/// </summary>
	[UaTypeDefinitionAttribute(NodeId=15181, 
	    NamespaceUri="http://opcfoundation.org/UA/")]
	public class UserCredentialCertificateModel : CertificateModel
	{
		#region public constructors 
		public UserCredentialCertificateModel () : 
			this((UserCredentialCertificateModel)null, (DummyArgument)null)
		{
		}

		/// <summary>
		/// UserCredentialCertificateModel is also a direct CertificateModel subtype; its template
		/// goes straight to CertificateModel's template constructor.
		/// </summary>
		public UserCredentialCertificateModel(
			UserCredentialCertificateModel template, 
			DummyArgument dummy = null) : base(template, null)
		{
			if (template == null)
			{
				return;
			}
		}
		#endregion

		#region public Properties
		#endregion
	}
}
