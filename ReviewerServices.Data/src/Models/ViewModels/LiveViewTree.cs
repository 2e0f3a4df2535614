/*
 * Groups the instrument cards and Modbus data sources of a live view.
 */
using System.Collections.Generic;

namespace ReviewerServices.Data.Models.ViewModels
{
    public class LiveViewTree
    {
        /// <summary>
        /// Both lists start empty so callers can add to them straight away; the public setters can
        /// still replace them, including with null.
        /// </summary>
        public LiveViewTree()
        {
            Instruments = new List<InstrumentCardViewModel>();
            DataSources = new List<ModbusDataSource>();
        }

        public List<InstrumentCardViewModel> Instruments { get; set; }
        public List<ModbusDataSource> DataSources { get; set; }
    }
}
