namespace NormeTra.UaServer
{
	using System;

	/// <summary>
	/// Defines the access state of a criterion (callback).
	/// </summary>
	[Flags]
	public enum UserAccessMask
	{
		/// <summary>
		/// The user has read access to the current attribute value.
		/// </summary>
		Read = 1 << 5,

		/// <summary>
		/// The user has read history access to the variable or event.
		/// </summary>
		ReadDataHistory = 1 << 7,

		/// <summary>
		/// The user has write access to the value attribute.
		/// </summary>
		Write = 1 << 6,

		/// <summary>
		/// (variable only) The user has access to update the history of the variable.
		/// </summary>
		UpdateDataHistory = 1 << 9,

		/// <summary>
		/// (variable only) The user has access to insert new entries into the history of the variable.
		/// </summary>
		InsertDataHistory = 1 << 8,

		/// <summary>
		/// (variable only) The user has access to delete entries in the history of the variable.
		/// </summary>
		DeleteDataHistory = 1 << 10,

		/// <summary>
		/// (event only) The user has read history access to the variable or event.
		/// </summary>
		ReadEventHistory = ReadDataHistory,

		/// <summary>
		/// (event only) The user has access to update the history of the variable.
		/// </summary>
		UpdateEventHistory = UpdateDataHistory,

		/// <summary>
		/// (event only) The user has access to insert new entries into the history of the variable.
		/// </summary>
		InsertEventHistory = InsertDataHistory,

		/// <summary>
		/// (event only) The user has access to for delete entries in the history of the variable.
		/// </summary>
		DeleteEventHistory = DeleteDataHistory,

		/// <summary>
		/// The user can browse the reference.
		/// </summary>
		Browse = 1 << 0,

		/// <summary>
		/// BrowsePath/Translate access state.
		/// </summary>
		Translate = 1 << 0,

		/// <summary>
		/// The user has read access to the attribute.
		/// </summary>
		ReadAttribute = 1 << 0,

		/// <summary>
		/// The user has access to write the attribute.
		/// </summary>
		WriteAttribute = 1 << 2,

		/// <summary>
		/// The user has access to read the role permissions.
		/// </summary>
		ReadRolePermissions = 1 << 1,

		/// <summary>
		/// The user has access to write the historizing attribute.
		/// </summary>
		WriteHistorizing = 1 << 4,

		/// <summary>
		/// Read the current value (same as Read).
		/// </summary>
		CurrentRead = Read,

		/// <summary>
		/// Write the current value (same as Write).
		/// </summary>
		CurrentWrite = Write
	}
}
