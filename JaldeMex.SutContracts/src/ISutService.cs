/*
 * Defines the WCF contract that clients use to record and read per-product numeric values,
 * strings, counters, min/max/avg statistics, and per-application values and characteristics, each
 * addressed by a GroupSelector plus a name. Reads return their data through out parameters, which
 * travel back in the reply, and most operations report their outcome with a bool. Enumeration
 * operations list selectors, versions and names, so a client can find out what is stored before
 * reading it. The remaining operations deal with dumping, save times and archive times.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace JaldeMex.SutContracts
{
	/// <summary>
	/// Required session mode means the binding must support sessions, and the net.pipe address in
	/// SutGlobals provides this.
	/// </summary>
	[ServiceContract(SessionMode = SessionMode.Required)]
	public interface ISutService
	{
		[OperationContract]
		bool Ping(int pid);

		[OperationContract]
		bool SetNumericProductValue(GroupSelector groupSelector, string valueName, double value);

		[OperationContract]
		bool SetStringProductValue(GroupSelector groupSelector, string valueName, string value);

		/// <summary>
		/// Defaults are filled in at the C# call site, so a caller that uses this interface and
		/// omits increment sends 1.
		/// </summary>
		[OperationContract]
		bool IncreaseProductCounter(GroupSelector groupSelector, string valueName, double increment = 1);

		[OperationContract]
		bool UpdateProductMinMaxAvgValue(GroupSelector groupSelector, string valueName, double value);

		[OperationContract]
		bool SetApplicationValue(GroupSelector groupSelector, string applicationId, string valueName, double value);

		[OperationContract]
		bool SetApplicationCharacteristic(GroupSelector groupSelector, string applicationId, string characteristicName, string value);

		[OperationContract]
		void DumpDataToXml();


		[OperationContract]
		bool GetNumericProductValue(GroupSelector groupSelector, string valueName, out double value);

		[OperationContract]
		bool GetStringProductValue(GroupSelector groupSelector, string valueName, out string value);

		[OperationContract]
		bool GetProductCounter(GroupSelector groupSelector, string valueName, out double value);

		/// <summary>
		/// The statistics come back as the four DataMember properties of MinMaxAvgNou.
		/// </summary>
		[OperationContract]
		bool GetProductMinMaxAvgValue(GroupSelector groupSelector, string valueName, out MinMaxAvgNou minMaxAvg);

		[OperationContract]
		bool GetApplicationValue(GroupSelector groupSelector, string applicationId, string valueName, out double value);

		[OperationContract]
		bool GetApplicationCharacteristic(GroupSelector groupSelector, string applicationId, string characteristicName, out string value);


		/// <summary>
		/// Void operations are not marked one-way, so callers still wait for the reply that carries
		/// the out list.
		/// </summary>
		[OperationContract]
		void GetGroupSelectors(out List<GroupSelector> groupSelectors);

		[OperationContract]
		bool GetRegisteredProductVersions(GroupSelector groupSelector, out List<string> versions);

		[OperationContract]
		void GetProductCounterNames(GroupSelector groupSelector, out List<string> names);

		[OperationContract]
		void GetNumericProductValueNames(GroupSelector groupSelector, out List<string> names);

		[OperationContract]
		void GetStringProductValueNames(GroupSelector groupSelector, out List<string> names);

		[OperationContract]
		void GetProductMinMaxAvgValueNames(GroupSelector groupSelector, out List<string> names);

		[OperationContract]
		void GetApplications(GroupSelector groupSelector, out List<string> applications);

		[OperationContract]
		void GetApplicationValueNames(GroupSelector groupSelector, string application, out List<string> names);

		[OperationContract]
		void GetApplicationCharacteristicNames(GroupSelector groupSelector, string application, out List<string> names);


		[OperationContract]
		DateTime GetLastSaveTime();

		[OperationContract]
		DateTime GetLastArchiveTime();

		[OperationContract]
		void SetSaveAndArchiveTime40DaysBack();

		[OperationContract]
		void UpdateManyProductMinMaxAvgValues(GroupSelector groupSelector, string baseValueName);
	}

}
