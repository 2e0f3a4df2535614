/*
 * Reads and writes role configurations in two formats chosen by file extension: XML through
 * XmlSerializer, and a line-based "key = value" text format for ".conf" files. Loading a ".conf"
 * file first strips blank and comment lines into an array. It then walks that array with one
 * position index passed by reference, so each Collect/Extract helper consumes its own lines and
 * hands the position on to the next. Saving drops roles that report IsDefault, then writes the
 * text layout the loader expects; it omits empty sub-arrays, which the loader turns back into
 * empty arrays.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using NormeTra.UaBase;
using NormeTra.UaSchema;
using EndpointType = NormeTra.UaSchema.EndpointType;

namespace NormeTra.UaServer.RoleConfiguration
{
    static class RoleConfigurationHandler
    {
        #region configuration loading
        /// <summary>
        /// A missing file is logged and yields null, while an existing file with an extension other
        /// than ".xml" or ".conf" throws. The switch compares case-sensitively, so ".XML" is
        /// rejected.
        /// </summary>
        public static RoleConfigurations Load(FileInfo file)
        {
            if(!file.Exists)
            {
                if (Trace.IncludeInfo) Trace.Error($"RoleConfiguration-file {file} does not exist!");
                return null;
            }

            if (Trace.IncludeInfo) Trace.Info("Loading the RoleConfiguration from " + file.FullName);

            switch (file.Extension)
            {
                case ".xml": return LoadXml(file);
                case ".conf": return LoadIni(file);
                default: throw new RoleConfigurationHandlerException($"File type of file '{file.Name}' is not supported.");
            }
        }

        private static RoleConfigurations LoadXml(FileInfo file)
        {
            RoleConfigurations result;

            XmlSerializer serializer = new XmlSerializer(typeof(RoleConfigurations));

            using (var stream = new FileStream(file.FullName, FileMode.Open, FileAccess.Read))
            {
                result = serializer.Deserialize(stream) as RoleConfigurations;
            }

            // File is set after deserialization so that Save later writes back to the same path
            // and in the same format.
            result.File = file;

            return result;
        }

        #region loading ini files
        /// <summary>
        /// Key/value pair produced by the line parsers below; role keys are lowercased, sub-array
        /// keys are not.
        /// </summary>
        struct UaTuple
        {
            public string Key { get; }
            public string Value { get; }

            public UaTuple(string key, string value)
            {
                Key = key;
                Value = value;
            }
        }


        /// <summary>
        /// The text format is read strictly in order: an optional "[nstable]" section first, then
        /// "[roles]". The "[nstable]" check advances the position only on a match, so a file may
        /// begin directly with "[roles]".
        /// </summary>
        private static RoleConfigurations LoadIni(FileInfo file)
        {
            RoleConfigurations result = new RoleConfigurations();
            result.File = file;
            // Without the optional "[nstable]" section the table is empty, as Save writes it.
            result.NamespaceTable = new string[0];

            string[] iniData = PrepareIniFile(file.FullName);

            // Checked before iniData[0] is read by the section tests below.
            if (iniData.Length == 0) throw new RoleConfigurationHandlerException("configuration file is empty");
            int position = 0;
            if (iniData[position] == "[nstable]")
            {
                position++;
                result.NamespaceTable = CollectNamespaces(iniData, ref position);
            }
            // The header line is consumed whether or not it matches; if it is not "[roles]", Roles
            // stays as the new RoleConfigurations has it.
            if (iniData[position++] == "[roles]")
            {
                // The flag must sit directly after "[roles]" and before roles/size, the only
                // position where it is tested.
                result.EnableOnlineConfiguration = GetEnableOnlineConfiguration(iniData, ref position);
                result.Roles = CollectRoles(iniData, ref position);
            }

            return result;
        }

        /// <summary>
        /// Trims every line and drops empty lines and lines starting with "#" or ";", so the
        /// parsers can index lines without skipping anything. A "#" after a value stays part of
        /// that value.
        /// </summary>
        private static string[] PrepareIniFile(string filename)
        {
            var prepared = new List<string>();

            using (TextReader reader = new StreamReader(filename))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    line = line.Trim();
                    if (string.IsNullOrEmpty(line) || line.StartsWith("#") || line.StartsWith(";")) continue;
                    prepared.Add(line);
                }
            }
            return prepared.ToArray();
        }
        #region parsing
        /// <summary>
        /// Peeks at the current line and consumes it only when its lowercased key matches;
        /// otherwise the line is left for CollectRoles. This matches Save, which writes the line
        /// only when the flag is true. bool.Parse accepts "true" in any letter case and throws on
        /// other text.
        /// </summary>
        private static bool GetEnableOnlineConfiguration(string[] iniData, ref int position)
        {
            var tuple = GetTuple(iniData[position]);
            if (tuple.Key == "enable_online_configuration")
            {
                position++;
                return bool.Parse(tuple.Value);
            }

            return false;
        }

        /// <summary>
        /// Reads a count line such as "nstable/size = 2", then takes that many following lines and
        /// keeps the text after their first "="; their keys are not checked.
        /// </summary>
        private static string[] CollectNamespaces(string[] iniData, ref int position)
        {
            int size = int.Parse(GetValue(iniData[position++]));
            string[] namespaces = new string[size];
            for (int i = 0; i < size; i++) namespaces[i] = GetValue(iniData[position++]);
            return namespaces;
        }

        private static RoleType[] CollectRoles(string[] iniData, ref int position)
        {
            int size = int.Parse(GetValue(iniData[position++]));
            RoleType[] roles = new RoleType[size];
            for (int i = 0; i < size; i++) roles[i] = ExtractRole(iniData, ref position);
            return roles;
        }

        /// <summary>
        /// A role is the run of consecutive lines that share the number after "roles/"; for
        /// example, "roles/0/name = A" gives index 0. That number only marks where the run ends and
        /// is not compared with the role's position. Members may come in any order, since each line
        /// is dispatched by key.
        /// </summary>
        private static RoleType ExtractRole(string[] iniData, ref int position)
        {
            RoleType result = new RoleType();
            string line = iniData[position++];
            int index = GetRoleArrayIndex(line);
            do
            {
                var ut = GetRoleKeyValue(line);
                // A key ending in "/size" opens a sub-array. For example, "roles/0/endpoints/size
                // = 2" gives name "endpoints" and count 2, and the collector then consumes the
                // member lines itself.
                if (StartOfSubArray(ut.Key))
                {
                    int arraySize = int.Parse(ut.Value);
                    string arrayName = GetSubArrayName(ut.Key);

                    switch (arrayName)
                    {
                        case "endpoints": result.Endpoints = CollectEndpoints(iniData, ref position, arraySize); break;
                        case "identities": result.Identities = CollectIdentities(iniData, ref position, arraySize); break;
                        case "applications": result.Applications = CollectApplications(iniData, ref position, arraySize); break;
                        default: throw new RoleConfigurationHandlerException($"Unknown array type: {line} ");
                    }
                }
                else switch (ut.Key)
                    {
                        case "name": result.Name = ut.Value; break;
                        case "nodeid": result.NodeId = ut.Value; break;
                        case "ignore_permissions": result.IgnorePermissions = bool.Parse(ut.Value); break;
                        case "custom_configuration": result.CustomConfiguration = bool.Parse(ut.Value); break;
                        // Modes are parsed ignoring case, so the upper-case names written by Save
                        // read back.
                        case "endpoints_mode": result.EndpointsMode = (Mode)Enum.Parse(typeof(Mode), ut.Value, true); break;
                        case "applications_mode": result.ApplicationsMode = (Mode)Enum.Parse(typeof(Mode), ut.Value, true); break;
                        default: throw new RoleConfigurationHandlerException($"Unknown role member: {line}");
                    }
            }
            while (RoleHasMemberRemaining(iniData, ref position, ref line, index));
            
            // Save omits empty sub-arrays, so they may never have been set here; this step ensures
            // that every returned role has non-null Applications, Endpoints and Identities.
            CheckForNullArraysAndSetEmpty(result);

            return result;
        }

        /// <summary>
        /// Reads the next line and keeps it only when it has the same role index. Otherwise the
        /// position steps back one, so the line is left for the next role or for the caller. At the
        /// end of the array it stops without reading.
        /// </summary>
        private static bool RoleHasMemberRemaining(string[] iniData, ref int position, ref string line, int index)
        {
            bool result = true;
            if (position == iniData.Length) result = false;
            else
            {
                line = iniData[position++];
                if (index != GetRoleArrayIndex(line))
                {
                    position--;
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// Each endpoint is built from its own run of lines, grouped by CollectTupels; the count
        /// comes from the role's size line.
        /// </summary>
        private static EndpointType[] CollectEndpoints(string[] iniData, ref int position, int size)
        {
            EndpointType[] endpoints = new EndpointType[size];
            for (int i = 0; i < size; i++) endpoints[i] = ExtractEndpoint(iniData, ref position);
            return endpoints;
        }

        private static IdentityType[] CollectIdentities(string[] iniData, ref int position, int size)
        {
            IdentityType[] identities = new IdentityType[size];
            for (int i = 0; i < size; i++) identities[i] = ExtractIdentity(iniData, ref position);
            return identities;
        }

        /// <summary>
        /// Each of the next size lines contributes the text after its first "=", whatever its key
        /// is, so exactly size lines must follow.
        /// </summary>
        private static string[] CollectApplications(string[] iniData, ref int position, int size)
        {
            string[] apps = new string[size];
            for (int i = 0; i < size; i++) apps[i] = GetValue(iniData[position++]);
            return apps;
        }

        /// <summary>
        /// Unknown keys throw, and keys absent from the run leave their property at its default.
        /// The security mode is parsed ignoring case, matching Save's upper-case output.
        /// </summary>
        private static EndpointType ExtractEndpoint(string[] iniData, ref int position)
        {
            EndpointType e = new EndpointType();
            var tuples = CollectTupels(iniData, ref position);
            foreach (var ut in tuples)
            switch (ut.Key)
            {
                case "endpoint_url": e.EndpointUrl = ut.Value; break;
                case "security_mode": e.SecurityMode = (SecurityMode)Enum.Parse(typeof(SecurityMode), ut.Value, true); break;
                case "security_policy_uri": e.SecurityPolicyUri = ut.Value; break;
                case "transport_profile_uri": e.TransportProfileUri = ut.Value; break;
                default: throw new RoleConfigurationHandlerException($"Unknown Endpoint member: {iniData[position - 1]}");
            }
            return e;
        }

        /// <summary>
        /// Criteria may be absent, since Save writes it only when it is non-empty; criteria_type is
        /// parsed ignoring case.
        /// </summary>
        private static IdentityType ExtractIdentity(string[] iniData, ref int position)
        {
            IdentityType i = new IdentityType();
            var tuples = CollectTupels(iniData, ref position);
            foreach (var ut in tuples)
            switch (ut.Key)
            {
                case "criteria": i.Criteria = ut.Value; break;
                case "criteria_type": i.CriteriaType = (CriteriaType)Enum.Parse(typeof(CriteriaType), ut.Value, true); break;
                default: throw new RoleConfigurationHandlerException($"Unknown Identity member: {iniData[position - 1]}");
            }
            return i;
        }

        /// <summary>
        /// Groups the lines of one sub-array element. The number in the fourth "/"-segment of the
        /// first line, e.g. 1 in "roles/0/endpoints/1/endpoint_url = u", must repeat in the lines
        /// that follow. Each tuple's key is the last path segment, "endpoint_url", taken without
        /// lowercasing.
        /// </summary>
        private static List<UaTuple> CollectTupels(string[] iniData, ref int position)
        {
            var tuples = new List<UaTuple>();
            string line = iniData[position++];
            int arrayIndex = GetSubArrayIndex(line);
            do
            {
                tuples.Add(GetSubArrayKeyValue(line));
            }
            while (ArrayMemberRemaining(iniData, ref position, ref line, arrayIndex));
            return tuples;
        }

        /// <summary>
        /// A line ends the element when its key lacks exactly five "/"-segments or has a different
        /// element number. For example, "roles/0/identities/size" has four segments, so it stops an
        /// endpoint run and is handed back by stepping the position back.
        /// </summary>
        private static bool ArrayMemberRemaining(string[] iniData, ref int position, ref string line, int index)
        {
            bool result = true;
            if (position == iniData.Length) result = false;
            else
            {
                line = iniData[position++];
                if (!IsSubArrayMember(line) || index != GetSubArrayIndex(line))
                {
                    position--;
                    result = false;
                }
            }
            return result;
        }
        #endregion
        #region string parsing
        /// <summary>
        /// Splits only at the first "=", so a value containing "=" stays whole; a line without "="
        /// makes the [1] index throw.
        /// </summary>
        static string GetValue(string line)
        {
            return line.Split(new char[] { '=' }, 2)[1].Trim();
        }
        
        static bool StartOfSubArray(string key)
        {
            return key.EndsWith("/size");
        }

        static string GetSubArrayName(string key)
        {
            return key.Split('/')[0];
        }

        static bool IsSubArrayMember(string line)
        {
            // Only the part before "=" is split, so slashes inside a value, such as in endpoint
            // URLs, do not change the count.
            return line.Split('=')[0].Split('/').Length == 5;
        }

        /// <summary>
        /// For example, "roles/3/name = x" gives 3; a non-number in that segment makes int.Parse
        /// throw.
        /// </summary>
        static int GetRoleArrayIndex(string line)
        {
            return int.Parse(line.Split('/')[1]);
        }

        static int GetSubArrayIndex(string line)
        {
            return int.Parse(line.Split('/')[3]);
        }

        /// <summary>
        /// Lowercases the key, removes every "roles/" and drops text up to the first remaining "/".
        /// So "roles/0/Name = A" yields ("name", "A") and "roles/0/endpoints/size = 2" yields
        /// ("endpoints/size", "2").
        /// </summary>
        static UaTuple GetRoleKeyValue(string line)
        {
            var splited = line.Split(new char[] { '=' }, 2);

            var key = splited[0].Trim().ToLower().Replace("roles/", "");
            int indexOfSlash = key.IndexOf('/');
            string trimmedKey = key.Substring(indexOfSlash + 1);

            var value = splited[1].Trim();
            return new UaTuple(trimmedKey, value);
        }

        static UaTuple GetSubArrayKeyValue(string line)
        {
            var splited = line.Split(new char[] { '=' }, 2);

            var splitedKey = splited[0].Split('/');
            var key = splitedKey[splitedKey.Length - 1].Trim();

            var value = splited[1].Trim();
            return new UaTuple(key, value);
        }

        static UaTuple GetTuple(string line)
        {
            var splited = line.Split(new char[] { '=' }, 2);
            var key = splited[0].Trim().ToLower();
            var value = splited[1].Trim();
            return new UaTuple(key, value);
        }
        #endregion
        private static void CheckForNullArraysAndSetEmpty(RoleType role)
        {
            if (role.Applications == null) role.Applications = new string[0];
            if (role.Endpoints == null) role.Endpoints = new EndpointType[0];
            if (role.Identities == null) role.Identities = new IdentityType[0];
        }

        #endregion loading ini files

        #endregion


        #region configuration saving
        /// <summary>
        /// Works on a filtered copy, so the caller's config keeps its default roles. Filtering runs
        /// before the extension check, so an unsupported extension throws without writing anything.
        /// </summary>
        public static void Save(RoleConfigurations config)
        {
            var filteredConfig = RemoveEmptyRoles(config);

            switch(config.File.Extension)
            {
                case ".xml": WriteXml(filteredConfig); break;
                case ".conf": WriteIni(filteredConfig); break;
                default:
                    throw new RoleConfigurationHandlerException($"File type of file '{config.File.Name}' is not supported.");
            }
        }

        /// <summary>
        /// Top-level settings are copied by reference, including the NamespaceTable array, and only
        /// roles whose IsDefault returns false are kept.
        /// </summary>
        private static RoleConfigurations RemoveEmptyRoles(RoleConfigurations config)
        {
            var result = new RoleConfigurations
            {
                EnableOnlineConfiguration = config.EnableOnlineConfiguration,
                File = config.File,
                MaxApplicationsPerRole = config.MaxApplicationsPerRole,
                MaxEndpointsPerRole = config.MaxEndpointsPerRole,
                MaxIdentitiesPerRole = config.MaxIdentitiesPerRole,
                MaxRoles = config.MaxRoles,
                NamespaceTable = config.NamespaceTable,
            };

            var rList = new List<RoleType>();

            foreach(var r in config.Roles)
            {
                if (!r.IsDefault()) rList.Add(r);
            }

            result.Roles = rList.ToArray();

            return result;
        }

        private static void WriteXml(RoleConfigurations config)
        {
            XmlSerializer writer = new XmlSerializer(typeof(RoleConfigurations));
            // FileMode.Create truncates an existing file, so none of its earlier content remains.
            using (FileStream fs = new FileStream(config.File.FullName, FileMode.Create))
            using (XmlWriter xmlWriter = XmlWriter.Create(fs,
                new XmlWriterSettings() { Indent = true }))
            {
                writer.Serialize(xmlWriter, config);
            }
        }

        private static void WriteIni(RoleConfigurations config)
        {
            string data = CreateFileContent(config);
            File.WriteAllText(config.File.FullName, data);
        }

        /// <summary>
        /// Writes the layout LoadIni reads. "[nstable]" with its size line is always written, even
        /// for an empty table, followed by "[roles]", the optional flag, "roles/size" and each
        /// role's lines indexed by position. Booleans come out as "True" or "False", which
        /// bool.Parse reads back.
        /// </summary>
        private static string CreateFileContent(RoleConfigurations config)
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("[nstable]");
            int size = config.NamespaceTable.Length;
            sb.Append("nstable/size = ").Append(size).AppendLine();

            for (int i = 0; i < size; i++)
            {
                sb.Append("nstable/").Append(i).Append("/url = ").Append(config.NamespaceTable[i]).AppendLine();
            }

            sb.AppendLine("[roles]");

            if (config.EnableOnlineConfiguration)
            {
                sb.AppendLine("enable_online_configuration = true");
            }

            int rSize = config.Roles.Length;
            sb.Append("roles/size = ").Append(rSize).AppendLine();

            for (int i = 0; i < rSize; i++)
            {
                var role = config.Roles[i];
                var rText = "roles/" + i + "/";

                sb.Append(rText).Append("name = ").Append(role.Name).AppendLine();
                sb.Append(rText).Append("nodeid = ").Append(role.NodeId).AppendLine();
                sb.Append(rText).Append("ignore_permissions = ").Append(role.IgnorePermissions.ToString()).AppendLine();
                sb.Append(rText).Append("custom_configuration = ").Append(role.CustomConfiguration.ToString()).AppendLine();

                WriteIdentities(sb, role, rText);
                WriteApplications(sb, role, rText);
                WriteEndpoints(sb, role, rText);
            }

            return sb.ToString();
        }

        /// <summary>
        /// An empty list writes nothing, not even a size line, and the loader then supplies an
        /// empty array.
        /// </summary>
        private static void WriteIdentities(StringBuilder sb, RoleType role, string roleText)
        {
            int size = role.Identities.Length;
            if (size == 0) return;

            sb.Append(roleText).Append("identities/size = ").Append(size).AppendLine();

            for (int i = 0; i < size; i++)
            {
                var identText = roleText +"identities/" + i + "/";
                var ident = role.Identities[i];

                sb.Append(identText).Append("criteria_type = ").Append(ident.CriteriaType.ToString().ToUpper()).AppendLine();
                if (!String.IsNullOrEmpty(ident.Criteria))
                    sb.Append(identText).Append("criteria = ").Append(ident.Criteria).AppendLine();
            }
        }

        private static void WriteApplications(StringBuilder sb, RoleType role, string roleText)
        {
            int size = role.Applications.Length;
            if (size == 0) return;
            // The mode is written only alongside a non-empty list, so for an empty list
            // ApplicationsMode is not stored in the file.
            sb.Append(roleText).Append("applications_mode = ").Append(role.ApplicationsMode.ToString().ToUpper()).AppendLine();
            sb.Append(roleText).Append("applications/size = ").Append(size).AppendLine();
            for (int i = 0; i < size; i++)
            {
                sb.Append(roleText).Append("applications/").Append(i).Append("/uri = ").Append(role.Applications[i]).AppendLine();
            }
        }

        private static void WriteEndpoints(StringBuilder sb, RoleType role, string roleText)
        {
            int size = role.Endpoints.Length;
            if (size == 0) return;
            sb.Append(roleText).Append("endpoints_mode = ").Append(role.EndpointsMode.ToString().ToUpper()).AppendLine();
            sb.Append(roleText).Append("endpoints/size = ").Append(size).AppendLine();
            for (int i = 0; i < size; i++)
            {
                var endpointText = roleText + "endpoints/" + i + "/";
                var endpoint = role.Endpoints[i];

                sb.Append(endpointText).Append("endpoint_url = ").Append(endpoint.EndpointUrl).AppendLine();
                sb.Append(endpointText).Append("security_mode = ").Append(endpoint.SecurityMode.ToString().ToUpper()).AppendLine();
                sb.Append(endpointText).Append("security_policy_uri = ").Append(endpoint.SecurityPolicyUri).AppendLine();
                sb.Append(endpointText).Append("transport_profile_uri = ").Append(endpoint.TransportProfileUri).AppendLine();

            }
        }
        #endregion
    }

    /// <summary>
    /// Thrown for unsupported file extensions and for unknown keys or array names in a ".conf"
    /// file.
    /// </summary>
    public class RoleConfigurationHandlerException : Exception
    {
        public RoleConfigurationHandlerException(string message)
            : base(message)
        {
        }
    }
}
