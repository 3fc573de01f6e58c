/*
 * Records one signature over a document: the signature file's id, hashes and storage, the signer,
 * and whether it is a timestamp or embedded. It also holds the time and result of its last
 * validation with any error text, OCSP details, and the signer's BusinessCertificate.
 */
using System;
using Fenlalio.CommonLibrary.Entities.Certificatekb;

namespace Fenlalio.CommonLibrary.Entities.Documents
{
    public class Signature : EntityBase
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
        /// <summary>
        /// Nullable, so a signature can carry no validation time at all; it starts null.
        /// </summary>
        public DateTime? LastValidation { get; set; }
        public string ValidationError { get; set; }
        public string OCSPAddress { get; set; }
        public string OCSPRequest { get; set; }
        public string CertificateIssuer { get; set; }
        public string FormatedDate { get; set; }
        /// <summary>
        /// Nullable, unlike BusinessCertificate.Validity, so an unset value stays null instead of
        /// reading as Valid.
        /// </summary>
        public ValidityEnum? Validity { get; set; }
        public bool ValidityWarning { get; set; }
        public BusinessCertificate BusinessCertificate { get; set; }
    }
}
