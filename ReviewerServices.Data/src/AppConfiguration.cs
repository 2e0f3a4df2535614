/*
 * Holds two string settings, a version and a data path, as settable properties.
 */
using System;

namespace ReviewerServices.Data
{
    public class AppConfiguration
    {
        public string Version { get; set; }
        public string DataPath { get; set; }
    }
}
