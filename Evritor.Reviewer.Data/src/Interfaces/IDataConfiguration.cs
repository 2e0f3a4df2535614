/*
 * Exposes read-only data layer settings: organisation id, a cap on Elastic results, replica and
 * shard counts, ESLocation and a data path.
 */
namespace Evritor.Reviewer.Data.Interfaces
{
    public interface IDataConfiguration
    {
        int OrganisationId { get; }
        int MaxElasticResults { get; }
        int NumberOfReplicas { get; }
        int NumberOfShards { get; }
        string ESLocation { get; }
        string DataPath { get; }
    }
}
