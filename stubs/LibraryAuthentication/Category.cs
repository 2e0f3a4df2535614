// Stand-in for the LibraryAuthentication security library (not served here): only the message category that the user audit log writes into UHH files.
namespace LibraryAuthentication.Security.Models
{
	/// <summary>
	/// Category of a message written to a UHH log, as the MsgCat number of its message record.
	/// </summary>
	public enum Category
	{
		/// <summary>
		/// A message that carries no signature; 0, the category plain messages such as annotations
		/// are written with.
		/// </summary>
		Unsigned = 0,
	}
}
