/*
 * Describes one document: its name, type, key location and size, flags for signing, encryption,
 * compression and embedded signatures, its upload time and state, the stored File, and lists of
 * signatures and owners.
 */
using System;

namespace Fenlalio.CommonLibrary.Entities.Documents
{
    /// <summary>
    /// New is 0, so a Document is New until State is set.
    /// </summary>
    public enum DocumentStateEnum
    {
        New,
        Submitted
    }

    public class Document : EntityBase
    {
        public string FileId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Type { get; set; }
        public string KeyLocation { get; set; }
        public long Size { get; set; }
        public bool IsSigned { get; set; }
        public bool IsEncrypted { get; set; }
        public bool IsCompressed { get; set; }
        public bool HasSerializedContent { get; set; }
        public bool HasEmbeddedSignature { get; set; }
        public DateTime UploadedDateTime { get; set; }
        public DocumentStateEnum State { get; set; }
        public File File { get; set; }
        /// <summary>
        /// Signatures and Owners start null, not empty. SubmitFenlalioPackage gives a null
        /// Signatures an empty list before it adds the document to a receipt.
        /// </summary>
        public EntityList<Signature> Signatures { get; set; }
        public EntityList<Owner> Owners { get; set; }
        public long DocumentReceiverDocumentId { get; set; }
    }
}
