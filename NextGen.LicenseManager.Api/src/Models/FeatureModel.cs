/*
 * Describes one licensed feature by its Code, deriving the display text, sort index, edition and
 * paid flags, and dependencies from that code. Description does the work: its getter fills every
 * derived field in a single switch. Each other derived getter reads Description first when its own
 * field is still unset, so any of them can be read first. All results are then cached on the
 * instance.
 */
using System.Collections.Generic;

namespace NextGen.LicenseManager.Api.Models
{
    public class FeatureModel
    {
        public string Code { get; set; }

        public bool Status { get; set; }
        
        private int? _index;
        public int Index
        {
            // Reading Description fills _index, so .Value is set afterwards for any non-empty
            // Code.
            get { if (!_index.HasValue) { _ = Description; } return _index.Value; }
        }

        private string _description;
        public string Description
        {
            get 
            {
                // Every branch sets a non-empty description, so the switch runs at most once per
                // instance. Changing Code afterwards does not refresh the cached values.
                if (string.IsNullOrEmpty(_description))
                {
                    _dependencies = new List<string>();
                    // A null Code falls through to default and throws NullReferenceException on
                    // Code[0]. An empty Code throws IndexOutOfRangeException there.
                    switch (Code)
                    {
                        // Auditor, Scheduled Reports and OPC UA list ET as a dependency. ET and FO
                        // are the only edition features, and FO is the only code that is not a
                        // paid option.
                        case "AP":
                            {
                                _description = "Auditor";
                                _index = 30;
                                _isEditionFeature = false;
                                _isPaidOption = true;
                                _dependencies.Add("ET");
                            }
                            break;
                        case "ET":
                            {
                                _description = "Enterprise";
                                _index = 10;
                                _isEditionFeature = true;
                                _isPaidOption = true;
                            }
                            break;
                        case "FO":
                            {
                                _description = "Foundation";
                                _index = 20;
                                _isEditionFeature = true;
                                _isPaidOption = false;
                            }
                            break;
                        case "RP":
                            {
                                _description = "Scheduled Reports";
                                _index = 40;
                                _isEditionFeature = false;
                                _isPaidOption = true;
                                _dependencies.Add("ET");
                            }
                            break;
                        case "UA":
                            {
                                _description = "OPC UA";
                                _index = 50;
                                _isEditionFeature = false;
                                _isPaidOption = true;
                                _dependencies.Add("ET");
                            }
                            break;
                        case "DN":
                            {
                                _description = "Download Strategy";
                                // Index values repeat across codes: DN, ED and UP use 10, 20 and
                                // 30, the same as ET, FO and AP.
                                _index = 10;
                                _isEditionFeature = false;
                                _isPaidOption = true;
                            }
                            break;
                        case "ED":
                            {
                                _description = "Edit Strategy";
                                _index = 20;
                                _isEditionFeature = false;
                                _isPaidOption = true;
                            }
                            break;
                        case "UP":
                            {
                                _description = "Upload Strategy";
                                _index = 30;
                                _isEditionFeature = false;
                                _isPaidOption = true;
                            }
                            break;
                        default:
                            {
                                _description = "Addon " + Code;
                                // Unknown codes are indexed by their first character: "XY" gives
                                // 999 + (65 - 88) = 976 and "A1" gives 999, so later characters
                                // give smaller indexes.
                                _index = 999 + (65 - Code[0]);
                                _isEditionFeature = false;
                                _isPaidOption = true;
                            }
                            break;
                    }
                }
                return _description;
            }
        }
        
        private bool? _isPaidOption;
        public bool IsPaidOption
        {
            get { if (!_isPaidOption.HasValue) { _ = Description; } return _isPaidOption.Value; }
        }

        private bool? _isEditionFeature;
        public bool IsEditionFeature
        {
            get { if (!_isEditionFeature.HasValue) { _ = Description; } return _isEditionFeature.Value; }
        }

        private List<string> _dependencies;
        public List<string> Dependencies
        {
            // Returns the cached list itself, so callers that add to it change this instance's
            // dependencies.
            get { if (_dependencies == null) { _ = Description; } return _dependencies; }
        }
    }
}
