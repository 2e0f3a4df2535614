/*
 * Holds one enumeration member: a name, a 64-bit value and optional localized texts. It converts
 * implicitly to EnumField, and a missing display name is filled from Name.
 */
using System;

namespace NormeTra.UaBase
{
	public class GenericEnumerationField
	{
		internal GenericEnumerationField()
		{
		}

		public GenericEnumerationField(string name, Int64 value)
		{
			this.Name = name;
			this.Value = value;
		}

		public GenericEnumerationField(string name, Int64 value, LocalizedText description, LocalizedText displayName = null)
		{
			this.Name = name;
			this.DisplayName = displayName ?? new LocalizedText(name);
			this.Value = value;
			this.Description = description;
		}

		/// <summary>
		/// The two-argument constructor leaves DisplayName null, but this conversion fills it from
		/// Name whenever it is absent.
		/// </summary>
		public static implicit operator EnumField(GenericEnumerationField field)
		{
			return new EnumField {
				Name = field.Name,
				DisplayName = field.DisplayName ?? new LocalizedText(field.Name),
				Value = field.Value,
				Description = field.Description
			};
		}

		public string Name { get; internal set; }
		public LocalizedText DisplayName { get; internal set; }
		public Int64 Value { get; internal set; }
		public LocalizedText Description { get; internal set; }
	}
}
