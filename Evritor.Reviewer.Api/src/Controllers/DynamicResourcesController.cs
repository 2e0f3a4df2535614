using Evritor.Reviewer.Common;
using Evritor.Reviewer.Services.Interfaces;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Reviewer.Modbus.Templates;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace Evritor.Reviewer.Api.Controllers
{
    /// <summary>
    /// Configuration
    /// </summary>
    [Route("resources")]
    public class DynamicResourcesController : ReviewerController
    {
        private readonly IConfiguration _configuration;
        private readonly IWebHostEnvironment _env;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="configuration"></param>
        /// <param name="env"></param>
        public DynamicResourcesController(IConfiguration configuration, IWebHostEnvironment env)
        {
            this._configuration = configuration;
            this._env = env;
        }

        /// <summary>
        /// Configuration to get
        /// </summary>
        /// <returns></returns>
        [Route("configuration.min.js")]
        [AllowAnonymous]
        [HttpGet]
        public IActionResult GetConfiguration()
        {
            string configurationScript = string.Empty;

            string jsonFields = JsonConvert.SerializeObject(typeof(BuiltInPermissions).GetFields().ToDictionary(x => x.Name, x => x.GetValue(null)));
            string reviewerFeatures = JsonConvert.SerializeObject(typeof(ReviewerFeatures).GetFields().ToDictionary(x => x.Name, x => x.GetValue(null)));
            string printDetailFeatures = JsonConvert.SerializeObject(typeof(PrintDetailFeatures).GetFields().ToDictionary(x => x.Name, x => x.Name));

            List<object> modbusValueTypes = new List<object>();
            foreach (var enumItem in Enum.GetValues(typeof(ModbusDataSourceValueType)))
            {
                modbusValueTypes.Add(new { id = (int)enumItem, name = enumItem.ToString() });
            }

            configurationScript += "var modbusValueTypes = " + JsonConvert.SerializeObject(modbusValueTypes) + ";" + Environment.NewLine;
            configurationScript += "var builtinPermissions = " + jsonFields + ";" + Environment.NewLine;
            configurationScript += "var reviewerFeatures = " + reviewerFeatures + ";" + Environment.NewLine;
            configurationScript += "var printDetailFeatures = " + printDetailFeatures + ";" + Environment.NewLine;
            configurationScript += "var liveViewEnabled = " + AppConstants.LiveViewEnabled.ToString().ToLower() + ";" + Environment.NewLine;

            string versionText = AppConstants.versionText;

            configurationScript += $"app.service('configuration', [function () {{ return {{ version: '{this._configuration.UserInterfaceVersion + " V" + versionText }', debug: {_configuration.UserInterfaceDebug.ToString().ToLowerInvariant()}, api: '{_configuration.ApiRootPath}',  rootFolder: '{_configuration.RootFolder}', environment: '{_env.EnvironmentName.ToLowerInvariant()}' }} }}]);";

            ContentResult result = new ContentResult
            {
                Content = configurationScript,
                ContentType = "application/javascript;charset=utf-8",
                StatusCode = 200
            };

            return result;
        }
    }
}
