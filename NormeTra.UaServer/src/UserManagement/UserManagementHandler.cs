/*
 * Loads and saves the list of user profiles as an indented XML UserConfiguration document, and
 * accepts only the ".xml" extension. A missing file is replaced by a newly written empty one, and
 * the caller then gets null rather than an empty list. Read failures are logged and rethrown
 * unchanged. Write failures are logged and rethrown as a StatusException with
 * BadResourceUnavailable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeTra.UaBase;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using NormeTra.UaSchema;

namespace NormeTra.UaServer.UserManagement
{
    static class UserManagementHandler
    {
        #region configuration loading
        public static List<UserProfile> Load(FileInfo file)
        {
            if (!file.Exists)
            {
                if (Trace.IncludeInfo) Trace.Warning($"Configured user configuration file does not exist, create new at {file}");
                // Save runs before the return, so a missing file whose name does not end in ".xml"
                // throws from Save instead of returning null.
                Save(new List<UserProfile>(), file);
                return null;
            }

            if (Trace.IncludeInfo) Trace.Info("Loading the user configurations from " + file.FullName);

            if (file.Extension == ".xml")
            {
                return LoadXml(file);
            }
            else
            {
                throw new Exception("File type of file '" + file.Name + "' is not supported.");
            }
        }

        private static List<UserProfile> LoadXml(FileInfo file)
        {
            if (Trace.IncludeProgramFlow) Trace.ProgramFlow("=> UserManagementHandler.LoadXml");
           
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(UserConfiguration));

                UserConfiguration userProfiles;
                using (var stream = new FileStream(file.FullName, FileMode.Open, FileAccess.Read))
                {
                    userProfiles = serializer.Deserialize(stream) as UserConfiguration;
                }
                return userProfiles.UserProfiles.ToList();
            }
            catch (Exception ex)
            {
                if (Trace.IncludeInfo) Trace.Error(ex, $"Load user configuration failed with Message: {ex.Message}");
                // throw; rethrows the original exception with its stack trace after logging.
                throw;
            }
            finally
            {
                // In finally, so the exit trace is written on both the success and failure paths.
                if (Trace.IncludeProgramFlow) Trace.ProgramFlow("<= UserManagementHandler.LoadXml");
            }
        }
        #endregion


        #region configuration saving
        public static void Save(List<UserProfile> users, FileInfo file)
        {
            if (Trace.IncludeInfo) Trace.Info("Saving user configurations to " + file.FullName);

            // ToArray copies the list, so later changes to users do not affect what is written;
            // File carries the target path to WriteXml.
            var userConfig = new UserConfiguration
            {
                UserProfiles = users.ToArray(),
                File = file,
            };

            if (file.Extension == ".xml")
            {
                WriteXml(userConfig);
            }
            else
            {
                throw new Exception("File type of file '" + file.Name + "' is not supported.");
            }
        }

        private static void WriteXml(UserConfiguration userProfiles)
        {
            if (Trace.IncludeProgramFlow) Trace.ProgramFlow("=> UserManagementHandler.WriteXml");
            try
            {
                XmlSerializer writer = new XmlSerializer(typeof(UserConfiguration));
                // FileMode.Create truncates any existing file; on failure, the original exception
                // becomes the inner exception of the StatusException.
                using (FileStream fs = new FileStream(userProfiles.File.FullName, FileMode.Create))
                using (XmlWriter xmlWriter = XmlWriter.Create(fs,
                    new XmlWriterSettings() { Indent = true }))
                {
                    writer.Serialize(xmlWriter, userProfiles);
                }
            }
            catch (Exception ex)
            {
                if (Trace.IncludeInfo) Trace.Error(ex, $"Write user configuration failed with Message: {ex.Message}");
                throw new StatusException(StatusCodes.BadResourceUnavailable, $"Write user configuration failed with Message: {ex.Message}", ex);
            }
            finally
            {
                if (Trace.IncludeProgramFlow) Trace.ProgramFlow("<= UserManagementHandler.WriteXml");
            }
        }
        #endregion
    }
}
