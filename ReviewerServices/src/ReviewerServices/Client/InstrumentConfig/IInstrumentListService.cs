/*
 * A single call returns all instrument cards as a list of view models.
 */
using ReviewerServices.Data.Models.ViewModels;
using ReviewerServices.Data.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ReviewerServices.Client.InstrumentConfig
{
	public interface IInstrumentListService
	{
		Task<List<InstrumentCardViewModel>> GetAllCards();
	}
}
