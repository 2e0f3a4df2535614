/*
 * ASP.NET Core API controller for Modbus configuration, grouped under the api/ModbusConfig routes:
 * Modbus services, Modbus data sources, device DLLs and the current user's groups. Each action
 * reads a uId (from the query or from the body model), forwards the call to
 * IInstrumentConfigService, and returns that service's result as HTTP 200. Changing actions take a
 * signed wrapper model, unwrap the inner Service, DataSource or ModbusDll, and carry a MustFeature
 * attribute with a role, an ElasticUserHistoryType.Network value and a description.
 * GetModbusServices is the only action that changes data itself: it trims each service's data
 * sources to the sites the caller may see.
 */
using System.Linq;
using System.Threading.Tasks;
using AspNetCore.Identity.ElasticSearch;
using Evritor.Reviewer.Api.Controllers.Addons;
using Evritor.Reviewer.Api.Controllers.Filters;
using Evritor.Reviewer.Api.Extensions;
using Evritor.Reviewer.Api.Models;
using Evritor.Reviewer.Data;
using Evritor.Reviewer.Services.Interfaces;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using ReviewerServices.Data.Models;
using ReviewerServices.Data.Models.ViewModels;

namespace Evritor.Reviewer.Api.Controllers
{
    /// <summary>
    /// Class-level Authorize requires an authenticated user for every action, and the Roles on
    /// single actions narrow that further.
    /// </summary>
    [Authorize]
    [LiveViewEnabledFilter]
    public class ModbusController : ReviewerController
    {
        private readonly IInstrumentConfigService  _instrumentConfigService;
        private readonly IGroups _groups;
        /// <summary>
        /// Used through the CurrentUser extension to get the ReviewerUser behind the current
        /// request.
        /// </summary>
        private readonly IHttpContextAccessor _httpContextAccessor;

        private readonly UserManager<ReviewerUser> _userManager;
        private readonly IGlobalOptionsService _globalOptionsService;


        /// <summary>
        /// All five dependencies come from dependency injection and are stored as given.
        /// </summary>
        public ModbusController(IInstrumentConfigService instrumentConfigService, IGroups groups,
            IHttpContextAccessor httpContextAccessor,
            UserManager<ReviewerUser> userManager,
            IGlobalOptionsService globalOptionsService)
        {
            _instrumentConfigService = instrumentConfigService;
            _groups = groups;
            _httpContextAccessor = httpContextAccessor;
            _userManager = userManager;
            _globalOptionsService = globalOptionsService;
        }

        /// <summary>
        /// Returns Modbus services for uId. Callers in the canmanageuserviews role get the list
        /// unchanged; all other callers get each service's DataSources filtered in place. For
        /// example, a user assigned sites A and B, with data sources on sites A, C and none: the
        /// first pass drops C and keeps A and the unassigned one; if UsersCantSeeUnassignedViews is
        /// set, the second pass also drops the unassigned one, leaving only A.
        /// </summary>
        [HttpGet]
        [Route("api/ModbusConfig/GetModbusServices")]
        public async Task<ActionResult> GetModbusServices(string uId)
        {

            var user = await _httpContextAccessor.CurrentUser().ConfigureAwait(false);
            var canManageUserViews = await _userManager.IsInRoleAsync(user, "canmanageuserviews").ConfigureAwait(false);
            // Global options are loaded even for callers the filter skips; only the
            // UsersCantSeeUnassignedViews flag is read here.
            var globalOptions = await _globalOptionsService.GetGlobalOptions().ConfigureAwait(false);

            var _list = await _instrumentConfigService.GetModbusServices(uId).ConfigureAwait(false);

            if (!canManageUserViews)
            {
                // Select is lazy, so the user's Sites are walked again on each Contains call
                // inside the RemoveAll predicates below.
                var siteIds = user.Sites.Select(x => x.Id);

                foreach (var service in _list)
                {
                    // Data sources with a null or empty SiteId count as unassigned and survive
                    // this pass; only sources tied to a site outside the user's list are removed.
                    service.DataSources.RemoveAll(
                        x => !string.IsNullOrEmpty(x.SiteId) && !siteIds.Contains(x.SiteId));

                    if (globalOptions.UsersCantSeeUnassignedViews)
                    {
                        service.DataSources.RemoveAll(
                            x => string.IsNullOrEmpty(x.SiteId));
                    }
                }
            }

            // The list returned is the same one the service gave back, with the RemoveAll edits
            // made directly on its DataSources lists.
            return new OkObjectResult(_list);
        }

        /// <summary>
        /// Adds a Modbus service; the target uId is read from the unwrapped Service itself, not
        /// from a separate parameter.
        /// </summary>
        [HttpPost]
        [Route("api/ModbusConfig/SetModbusServices")]
        [MustFeature("canmanageopcua", ElasticUserHistoryType.Network, "Add new Modbus to OPC UA service", false, true)]
        [Authorize(Roles = "canmanageopcua")]
        public async Task<IActionResult> SetModbusServices(
            [FromBody] ModbusServiceModelSigned serviceSigned)
        {
            var service = serviceSigned.Service;
            var message = await _instrumentConfigService.SetModbusServices(service.Uid, service).ConfigureAwait(false);
            return Ok(message);
        }

        /// <summary>
        /// Plain GET test of an existing service, found by uId and serviceId from the query string;
        /// unlike the changing actions it has no MustFeature attribute.
        /// </summary>
        [HttpGet]
        [Route("api/ModbusConfig/TestModbusServices")]
        [Authorize(Roles = "canmanageopcua")]
        public async Task<IActionResult> TestModbusServices(string uId, int serviceId)
        {
            var message = await _instrumentConfigService.TestModbusServices(uId, serviceId).ConfigureAwait(false);
            return Ok(message);
        }

        /// <summary>
        /// Deletion sends only the Uid and Id of the unwrapped Service to the config service; its
        /// other fields are not passed.
        /// </summary>
        [HttpPost]
        [Route("api/ModbusConfig/delModbusServices")]
        [MustFeature("canmanageopcua", ElasticUserHistoryType.Network, "Del Modbus to OPC UA service", false, true)]
        [Authorize(Roles = "canmanageopcua")]
        public async Task<IActionResult> DelModbusServices([FromBody] ModbusServiceModelSigned serviceSigned)
        {
            var message = await _instrumentConfigService
                .DelModbusServices(serviceSigned.Service.Uid, serviceSigned.Service.Id).ConfigureAwait(false);
            return Ok(message);
        }

        /// <summary>
        /// Same unwrap-and-forward pattern as SetModbusServices, but calls UpdateModbusServices.
        /// </summary>
        [HttpPost]
        [Route("api/ModbusConfig/UpdateModbusServices")]
        [MustFeature("canmanageopcua", ElasticUserHistoryType.Network, "Update Modbus to OPC UA service", false, true)]
        [Authorize(Roles = "canmanageopcua")]
        public async Task<IActionResult> UpdateModbusServices(
            [FromBody] ModbusServiceModelSigned serviceSigned)
        {
            var service = serviceSigned.Service;
            var message = await _instrumentConfigService
                .UpdateModbusServices(service.Uid, service).ConfigureAwait(false);
            return Ok(message);
        }

        /// <summary>
        /// The three test actions below take the data source model directly, not a signed wrapper,
        /// and need only the canmanagedatasources role.
        /// </summary>
        [HttpPost]
        [Route("api/ModbusConfig/testModbusDatasource")]
        [Authorize(Roles = "canmanagedatasources")]
        public async Task<IActionResult> TestModbusDatasource([FromBody] ModbusDataSourceModel datasource)
        {
            var message = await _instrumentConfigService.TestModbusDatasource(datasource.Uid, datasource).ConfigureAwait(false);
            return Ok(message);
        }

        [HttpPost]
        [Route("api/ModbusConfig/testModbusValue")]
        [Authorize(Roles = "canmanagedatasources")]
        public async Task<IActionResult> TestModbusValue([FromBody] ModbusDataSourceModel datasource)
        {
            var message = await _instrumentConfigService.TestModbusValue(datasource.Uid, datasource).ConfigureAwait(false);
            return Ok(message);
        }

        [HttpPost]
        [Route("api/ModbusConfig/testEvritorModbusValue")]
        [Authorize(Roles = "canmanagedatasources")]
        public async Task<IActionResult> TestEvritorModbusValue([FromBody] ModbusInstrumentInfo datasource)
        {
            var message = await _instrumentConfigService.TestEvritorModbusValue(datasource.Uid, datasource).ConfigureAwait(false);
            return Ok(message);
        }

        /// <summary>
        /// Unlike the other actions, it serializes through Newtonsoft with
        /// CamelCasePropertyNamesContractResolver, so the property names in the response are
        /// camel-cased by these settings and not by the app's default output formatter.
        /// </summary>
        [HttpPost]
        [Route("api/ModbusConfig/testEvritorModbusValues")]
        [Authorize(Roles = "canmanagedatasources")]
        public async Task<IActionResult> TestEvritorModbusValues([FromBody] ModbusInstrumentInfo datasource)
        {
            var message = await _instrumentConfigService.TestEvritorModbusValues(datasource.Uid, datasource).ConfigureAwait(false);
            return new JsonResult(message, new JsonSerializerSettings { ContractResolver = new Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver() });
        }

        /// <summary>
        /// The four data source actions from here share one shape: unwrap DataSource, pass its Uid
        /// and the whole model to the matching config service call, and return the message.
        /// </summary>
        [HttpPost]
        [Route("api/ModbusConfig/delModbusDatasource")]
        [MustFeature("canmanagedatasources", ElasticUserHistoryType.Network, "Delete Modbus datasource", false, true)]
        [Authorize(Roles = "canmanagedatasources")]
        public async Task<IActionResult> DelModbusDatasource([FromBody] ModbusDataSourceModelSigned datasourceSigned)
        {
            var datasource = datasourceSigned.DataSource;
            var message = await _instrumentConfigService.DelModbusDatasource(datasource.Uid, datasource).ConfigureAwait(false);
            return Ok(message);
        }

        /// <summary>
        /// Saving goes through SetModbusDatasource on the config service.
        /// </summary>
        [HttpPost]
        [Route("api/ModbusConfig/saveModbusDatasource")]
        [MustFeature("canmanagedatasources", ElasticUserHistoryType.Network, "Add new Modbus datasource", false, true)]
        [Authorize(Roles = "canmanagedatasources")]
        public async Task<IActionResult> SaveModbusDatasource([FromBody] ModbusDataSourceModelSigned datasourceSigned)
        {
            var datasource = datasourceSigned.DataSource;
            var message = await _instrumentConfigService.SetModbusDatasource(datasource.Uid, datasource).ConfigureAwait(false);
            return Ok(message);
        }

        /// <summary>
        /// Starting a data source runs under the same role and history type as saving and deleting.
        /// </summary>
        [HttpPost]
        [Route("api/ModbusConfig/startModbusDatasource")]
        [MustFeature("canmanagedatasources", ElasticUserHistoryType.Network, "Start Modbus datasource", false, true)]
        [Authorize(Roles = "canmanagedatasources")]
        public async Task<IActionResult> StartModbusDatasource([FromBody] ModbusDataSourceModelSigned datasourceSigned)
        {
            var datasource = datasourceSigned.DataSource;
            var message = await _instrumentConfigService.StartModbusDatasource(datasource.Uid, datasource).ConfigureAwait(false);
            return Ok(message);
        }

        [HttpPost]
        [Route("api/ModbusConfig/stopModbusDatasource")]
        [MustFeature("canmanagedatasources", ElasticUserHistoryType.Network, "Stop Modbus datasource", false, true)]
        [Authorize(Roles = "canmanagedatasources")]
        public async Task<IActionResult> StopModbusDatasource([FromBody] ModbusDataSourceModelSigned datasourceSigned)
        {
            var datasource = datasourceSigned.DataSource;
            var message = await _instrumentConfigService.StopModbusDatasource(datasource.Uid, datasource).ConfigureAwait(false);
            return Ok(message);
        }

        /// <summary>
        /// The groups returned are looked up by the current user's Id; the query parameters are not
        /// part of that lookup.
        /// </summary>
        [HttpGet]
        [Route("api/ModbusConfig/getGroupList")]
        [Authorize(Roles = "canmanagedatasources")]
        public async Task<ActionResult> GetGroupList(string uId, int serviceId)
        {
            var user = await _httpContextAccessor
                .CurrentUser()
                .ConfigureAwait(false);
            return new OkObjectResult(await _groups.GetGroups(user.Id).ConfigureAwait(false));
        }

        /// <summary>
        /// Needs only the class-level authentication, with no role, unlike the DLL endpoints next
        /// to it.
        /// </summary>
        [HttpGet]
        [Route("api/ModbusConfig/getModbusDevices")]
        public async Task<ActionResult> GetModbusDevices(string uId)
        {
            return new OkObjectResult(await _instrumentConfigService.GetModbusDevices(uId).ConfigureAwait(false));
        }

        /// <summary>
        /// Lists device DLLs for uId and requires canmanagedatasources.
        /// </summary>
        [HttpGet]
        [Route("api/ModbusConfig/getModbusDeviceDll")]
        [Authorize(Roles = "canmanagedatasources")]
        public async Task<ActionResult> GetModbusDeviceDll(string uId)
        {
            return new OkObjectResult(await _instrumentConfigService.GetModbusDeviceDll(uId).ConfigureAwait(false));
        }

        /// <summary>
        /// Only the Uid and Name of the unwrapped ModbusDll reach the config service; the returned
        /// value is sent back unchanged as the response body.
        /// </summary>
        [HttpPost]
        [Route("api/ModbusConfig/validModbusDeviceDll")]
        [MustFeature("canmanagedatasources", ElasticUserHistoryType.Network, "Valid Modbus dll", false, true)]
        [Authorize(Roles = "canmanagedatasources")]
        public async Task<IActionResult> ValidModbusDeviceDll([FromBody] ModbusDllSigned modbusDllSigned)
        {
            var dll = modbusDllSigned.ModbusDll;
            var success = await _instrumentConfigService.ValidModbusDeviceDll(dll.Uid, dll.Name).ConfigureAwait(false);
            return Ok(success);
        }

        /// <summary>
        /// Mirrors ValidModbusDeviceDll with the same Uid and Name arguments, but calls
        /// DeleteModbusDeviceDll and uses its own history description.
        /// </summary>
        [HttpPost]
        [Route("api/ModbusConfig/deleteModbusDeviceDll")]
        [MustFeature("canmanagedatasources", ElasticUserHistoryType.Network, "Delete Modbus dll", false, true)]
        [Authorize(Roles = "canmanagedatasources")]
        public async Task<IActionResult> DeleteModbusDeviceDll([FromBody] ModbusDllSigned modbusDllSigned)
        {
            var dll = modbusDllSigned.ModbusDll;
            var success = await _instrumentConfigService.DeleteModbusDeviceDll(dll.Uid, dll.Name).ConfigureAwait(false);
            return Ok(success);
        }
    }
}
