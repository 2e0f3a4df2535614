namespace Evritor.Reviewer.Data;

using Evritor.Reviewer.Data.ElasticSearch.DataModels;
using Evritor.Reviewer.Data.ElasticSearch.Interfaces;
using Evritor.Reviewer.Data.Interfaces;
using Evritor.Reviewer.OpcUa.Models;
using OpcUaConfig = Evritor.Reviewer.OpcUa.Models.OpcUaConfig;

public class OpcUaConfigData : IOpcUaConfigData
{
    private IElasticOpcUaConfigData _elasticOpcUaConfigData;

    public OpcUaConfigData(IElasticOpcUaConfigData elasticOpcUaConfigData)
    {
        _elasticOpcUaConfigData = elasticOpcUaConfigData;
    }

    public async Task<OpcUaConfig> GetOpcUaConfig()
    {
        var opcUaConfig = await _elasticOpcUaConfigData.GetOpcUaConfig().ConfigureAwait(false);
        // When nothing is stored, a default-constructed data model is converted, so callers get
        // default settings rather than a null from the store.
        if (opcUaConfig == null)
        {
            opcUaConfig = new ElasticSearch.DataModels.OpcUaConfig();
        }

        return opcUaConfig.ToDomain();
    }

    public async Task SetOpcUaConfig(OpcUaConfig opcUaConfig)
    {
        if (opcUaConfig == null)
        {
            var config = await GetOpcUaConfig().ConfigureAwait(false);
            if (config == null)
            {
                opcUaConfig = new OpcUaConfig();
            }
            else if (opcUaConfig == null)
            {
                throw new Exception("No OPC UA config found");
            }
        }
    
        // Each field is copied by hand, so a property added to either model is not stored unless
        // it is also assigned here.
        var opcUaConfigEs = new Evritor.Reviewer.Data.ElasticSearch.DataModels.OpcUaConfig
        {
            Enable = opcUaConfig.Enable,
            Port = opcUaConfig.Port,
            SecurityPolicy_None = opcUaConfig.SecurityPolicy_None,
            SecurityPolicy_Basic256Sha256 = opcUaConfig.SecurityPolicy_Basic256Sha256,
            SecurityPolicy_Aes128_Sha256_RsaOaep = opcUaConfig.SecurityPolicy_Aes128_Sha256_RsaOaep,
            SecurityPolicy_Aes256_Sha256_RsaPss = opcUaConfig.SecurityPolicy_Aes256_Sha256_RsaPss,
            MessageSecurityMode = opcUaConfig.MessageSecurityMode,
            BuildCttTree = opcUaConfig.BuildCttTree,
            Thumbprint = opcUaConfig.Thumbprint
        };

        // A non-null argument is written as given, with no read or merge of the stored config
        // first.
        await _elasticOpcUaConfigData.SetOpcUaConfig(opcUaConfigEs).ConfigureAwait(false);
    }
}
