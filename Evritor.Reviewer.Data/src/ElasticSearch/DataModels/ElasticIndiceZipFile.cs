/*
 * Holds the creation time, file name and size of one zip file, with the size kept as text.
 */
namespace Evritor.Reviewer.Data.ElasticSearch.DataModels;

public class ElasticIndiceZipFile
{
    public DateTime CreatedAt { get; set; }
    public string FileName { get; set; }
    public string Size { get; set; }
}
