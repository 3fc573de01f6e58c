using System;
using System.Collections.Generic;
using Fenlalio.CommonLibrary.Entities.Certificatekb;

namespace Fenlalio.Receiver.Entities.Documents
{
    public class FenlalioReceiverDocument
    {
        public string Country { get; set; }
        public string Username { get; set; }
        public string CompanyCode { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public string KeyLocation { get; set; }
        public long Size { get; set; }
        public bool IsSigned { get; set; }
        public bool IsEncrypted { get; set; }
        public bool IsCompressed { get; set; }
        public DateTime UploadedDateTime { get; set; }
        public Fenlalio.CommonLibrary.Entities.Documents.File File { get; set; }
        public List<FenlalioReceiverSignature> Signatures { get; set; }
    }

    public class FenlalioReceiverSignature
    {
        public string FileId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string SignedBy { get; set; }
        public string Hash { get; set; }
        public string HashSha1 { get; set; }
        public string Storage { get; set; }
        public bool HasEmbeddedSignature { get; set; }
        public bool IsTimeStamp { get; set; }
        public bool IsFileValid { get; set; }
        public DateTime? LastValidation { get; set; }
        public string ValidationError { get; set; }
        public string OCSPAddress { get; set; }
        public string OCSPRequest { get; set; }
        public BusinessCertificate BusinessCertificate { get; set; }
    }
}
