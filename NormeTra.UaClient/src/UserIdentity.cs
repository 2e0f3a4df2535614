using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.IdentityModel.Selectors;
using NormeTra.UaBase;

namespace NormeTra.UaClient
{
	/// <summary>
	/// Specifies the user identity used to create OPC UA sessions
	/// </summary>
	public class UserIdentity
	{
		#region Public Properties
		/// <summary>
		/// Get/Set the type of identity being specified. 
		/// </summary>
		/// <value>The type of the identity.</value>
		public UserIdentityType IdentityType { get; set; }
		
		/// <summary>
		/// Get/Set the username.
		/// </summary>
		/// <value>The name of the user.</value>
		public string UserName { get; set; }  
		
		/// <summary>
		/// Get/Set the password.
		/// </summary>
		/// <value>The password.</value>
		public string Password { get; set; }
		
		/// <summary>
		/// Get/Set the certifiate.
		/// </summary>
		/// <value>The certificate.</value>
		public ICertificate Certificate { get; set; }
		
		/// <summary>
		/// Get/Set the provider for a KerberosIdentity. This object creates the KerberosToken.
		/// </summary>
		/// <value>The kerberos provider.</value>
		public SecurityTokenProvider KerberosProvider { get; set; }
		
		/// <summary>
		/// Get/Set the type of xml token used with an XmlIdentity.
		/// </summary>
		/// <value>The type of the XML token.</value>
		public string XmlTokenType { get; set; }

		/// <summary>
		/// Get/Set the xml token value used with an XmlIdentity.
		/// </summary>
		/// <value>The XML token.</value>
		public string XmlToken { get; set; }

		#endregion

		#region Constructors
		/// <summary>
		/// Creates anonymous identity.
		/// </summary>
		public UserIdentity()
		{
			// Anonymous is the default, so no user name, password, certificate or token has to be
			// set for a plain session.
			IdentityType = UserIdentityType.Anonymous;
		}
		#endregion
	}
}
