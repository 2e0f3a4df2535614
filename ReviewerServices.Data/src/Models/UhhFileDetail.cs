/*
 * A detail row of a UhhFile, linked through UhhFileId, giving a location and an integer size.
 */
namespace ReviewerServices.Data.Models
{
    public class UhhFileDetail
    {
        public int Id { get; set; }
        public int UhhFileId { get; set; }
        public UhhFile UhhFile { get; set; }
        public string Location { get; set; }
        public int Size { get; set; }
    }
}
