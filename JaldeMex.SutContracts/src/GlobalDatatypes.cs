/*
 * Data-contract types that the service passes back and forth. MinMaxAvgNou folds a stream of
 * doubles into a running minimum, maximum, mean and count, and GroupSelector names the product and
 * group that a call targets.
 */
using System;
using System.Runtime.Serialization;

namespace JaldeMex.SutContracts
{
	[Serializable]
	[DataContract]
	public class MinMaxAvgNou
	{
		public MinMaxAvgNou()
		{
		}

		public MinMaxAvgNou(double value)
		{
			TakeNewValue(value);
		}

		public void TakeNewValue(double value)
		{
			// A count of zero means no value has arrived yet, so the first value seeds all three
			// statistics.
			if (NumberOfUpdates == 0)
			{
				Avg = Min = Max = value;
				NumberOfUpdates = 1;
			}
			else
			{
				if (value > Max)
					Max = value;

				if (value < Min)
					Min = value;

				// Rebuilds the total from the previous mean. After 2 and 4 the mean is 3, and
				// taking 9 gives (3*2+9)/3 = 5.
				Avg = (Avg * NumberOfUpdates + value) / (NumberOfUpdates + 1);
				NumberOfUpdates++;
			}
		}

		[DataMember]
		public double Min { get; set; }

		[DataMember]
		public double Max { get; set; }

		[DataMember]
		public double Avg { get; set; }

		[DataMember]
		public long NumberOfUpdates { get; set; }
	}

	[DataContract]
	public class GroupSelector
	{
		public GroupSelector(Guid productCode, string productVersion, string groupName)
		{
			ProductCode = productCode;
			ProductVersion = productVersion;
			GroupName = groupName;
		}


		[DataMember]
		public Guid ProductCode { get; set; }

		[DataMember]
		public string ProductVersion { get; set; }

		[DataMember]
		public string GroupName { get; set; }

		public bool IsValidForSetMethods()
		{
			return (ProductCode != null) && (ProductVersion != null) && (GroupName != null);
		}

		/// <summary>
		/// Unlike the set check, a null ProductVersion is accepted here.
		/// </summary>
		public bool IsValidForGetMethods()
		{
			return (ProductCode != null) && (GroupName != null);
		}
	}
}
