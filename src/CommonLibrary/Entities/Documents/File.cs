/*
 * Describes one stored file: its name, ids, description, two hash strings, storage and state,
 * which stays New (0) until set.
 */
namespace Fenlalio.CommonLibrary.Entities.Documents
{
    public enum FileStateEnum
    {
        New,
        Stored
    }

    /// <summary>
    /// Shares its name with System.IO.File, so code that imports both namespaces, such as
    /// SvcPckDeliveryFileTransClient, writes System.IO.File in full.
    /// </summary>
    public class File : EntityBase
    {
        public string Name { get; set; }
        public string FileId { get; set; }
        public string Description { get; set; }
        public string Hash { get; set; }
        public string HashSha1 { get; set; }
        public string Storage { get; set; }
        public FileStateEnum State { get; set; }
        public long DocumentFileId { get; set; }
    }
}
