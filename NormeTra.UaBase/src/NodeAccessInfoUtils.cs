/*
 * Turns permission descriptions into PermissionType flags. One method parses a string of codes
 * separated by semicolons and ORs in a flag for each code it knows. The other maps a single
 * PermissionTypeDataType value to one flag. The two methods are static, share no state and do not
 * call each other.
 */
using System;

namespace NormeTra.UaBase
{
	/// <summary>
	/// Utilities for NodeAccessInfo classes.
	/// </summary>
	public static class NodeAccessInfoUtils
	{
		/// <summary>
		/// Converts the specified string into a <see cref="PermissionType"/> value.
		/// </summary>
		/// <param name="s">String containing statuses separated by ';'.</param>
		/// <returns>A combination of <see cref="PermissionType"/> flags.</returns>
		public static PermissionType PermissionTypeFromString(string s)
		{
			// Starting from None means an empty string, or one holding only unknown codes, yields
			// None.
			PermissionType result = PermissionType.None;
			// Segments are matched exactly and case-sensitively with no trimming, so " R" or "r"
			// add nothing. Empty segments, as in "R;;W", and repeated codes are harmless. For
			// example, "R;W;HR" gives Readable | Writable | HistoryReadable.
			foreach (string ss in s.Split(';'))
			{
				switch (ss)
				{
					case "AR": result |= PermissionType.AttrReadable; break;
					case "R": result |= PermissionType.Readable; break;
					case "W": result |= PermissionType.Writable; break;
					// "B" adds the same flag as "AR", and "X" adds the same flag as "W".
					case "B": result |= PermissionType.AttrReadable; break;
					case "HR": result |= PermissionType.HistoryReadable; break;
					case "HI": result |= PermissionType.HistoryInsert; break;
					case "HM": result |= PermissionType.HistoryModify; break;
					case "HD": result |= PermissionType.HistoryDelete; break;
					case "E": result |= PermissionType.EventReadable; break;
					case "X": result |= PermissionType.Writable; break;
					case "AW": result |= PermissionType.AttrWritable; break;
					case "OB": result |= PermissionType.Observation; break;
					case "OP": result |= PermissionType.Operation; break;
					// "A" ORs in AllPermissions on top of any flags already collected.
					case "A": result |= PermissionType.AllPermissions; break;
				}
			}
			return result;
		}
		
		/// <summary>
		/// Converts a PermissionTypeDataType value into a PermissionType value.
		/// </summary>
		/// <param name="value">A PermissionTypeDataType value.</param>
		/// <returns>The equivalent PermissionType value.</returns>
		public static PermissionType PermissionTypeFromPermissionTypeDataType(PermissionTypeDataType value)
		{
			// Several values collapse onto one flag: Browse gives AttrReadable, Call gives
			// Writable, and WriteHistorizing gives AttrWritable.
			switch (value)
			{
				case PermissionTypeDataType.Browse: return PermissionType.AttrReadable;
				case PermissionTypeDataType.Read: return PermissionType.Readable;
				case PermissionTypeDataType.Write: return PermissionType.Writable;
				case PermissionTypeDataType.Call: return PermissionType.Writable;
				case PermissionTypeDataType.ReceiveEvents: return PermissionType.EventReadable;
				case PermissionTypeDataType.WriteAttribute: return PermissionType.AttrWritable;
				case PermissionTypeDataType.ReadHistory: return PermissionType.HistoryReadable;
				case PermissionTypeDataType.InsertHistory: return PermissionType.HistoryInsert;
				case PermissionTypeDataType.ModifyHistory: return PermissionType.HistoryModify;
				case PermissionTypeDataType.DeleteHistory: return PermissionType.HistoryDelete;
				case PermissionTypeDataType.WriteHistorizing: return PermissionType.AttrWritable;
				// Role, reference and node-management permissions have no counterpart here and
				// give None.
				case PermissionTypeDataType.ReadRolePermissions: return PermissionType.None;
				case PermissionTypeDataType.WriteRolePermissions: return PermissionType.None;
				case PermissionTypeDataType.AddReference: return PermissionType.None;
				case PermissionTypeDataType.RemoveReference: return PermissionType.None;
				case PermissionTypeDataType.DeleteNode: return PermissionType.None;
				case PermissionTypeDataType.AddNode: return PermissionType.None;
			}
			// Any value not listed in the switch also gives None.
			return PermissionType.None;
		}
	}
}
