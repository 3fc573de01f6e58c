/*
 * Holds one certificate's data and has no logic of its own: subject and issuer, validity window
 * and state, permitted uses, revocation endpoints, raw bytes, and the user, company and
 * representative named in it. It derives from EntityBase, so XmlSerializer writes and reads it as
 * XML under its full type name. For that reason the attribute on IsRecognized decides that
 * property's element name.
 */
using System;
using System.Xml.Serialization;

namespace Fenlalio.CommonLibrary.Entities.Certificatekb
{
    /// <summary>
    /// Valid is 0, the default, so a BusinessCertificate whose Validity was never set, or was read
    /// from XML without that element, reads as Valid.
    /// </summary>
    public enum ValidityEnum
    {
        Valid,
        Expired,
        NotYetValid
    }

    public enum CertificateQualificationTypeEnum
    {
        NotQualified,
        Qualified
    }

    public class BusinessCertificate : EntityBase
    {
        public string Subject { get; set; }
        public string Issuer { get; set; }
        public DateTime ValidFrom { get; set; }
        public DateTime ValidTo { get; set; }
        public bool RegisterUser { get; set; }
        public bool RegisterCompany { get; set; }
        public bool AuthenticateUser { get; set; }
        public bool SignDocuments { get; set; }
        public bool SignDocumentsWithRepresentation { get; set; }
        public bool DataEncryption { get; set; }
        /// <summary>
        /// XmlSerializer uses the element name Recognized for this property. An IsRecognized
        /// element in input XML is ignored as unknown, and the value stays false.
        /// </summary>
        [XmlElement("Recognized")]
        public bool IsRecognized { get; set; }
        /// <summary>
        /// Kept exactly as set: nothing here derives it from ValidFrom, ValidTo or the clock, so it
        /// can fall out of step with them.
        /// </summary>
        public ValidityEnum Validity { get; set; }
        public string CertificateSerialNumber { get; set; }
        public string KeyUsage { get; set; }
        public string OCSPLocation { get; set; }
        public string CRLAddress { get; set; }
        public string ThumbPrint { get; set; }
        public CertificateQualificationTypeEnum CertificateQualificationType { get; set; }
        /// <summary>
        /// XmlSerializer writes this byte array as base64 text.
        /// </summary>
        public byte[] BinaryData { get; set; }
        public string CertificateProfile { get; set; }
        public string Code { get; set; }
        public string CompanyAddress { get; set; }
        public string CompanyCity { get; set; }
        public string CompanyCountry { get; set; }
        public string CompanyEmail { get; set; }
        public string CompanyFiscalId { get; set; }
        public string CompanyLocation { get; set; }
        public string CompanyName { get; set; }
        public string CompanyPostalCode { get; set; }
        public string CompanyState { get; set; }
        public string Department { get; set; }
        public string DistinguishedNameQualifier { get; set; }
        public string DomainComponent { get; set; }
        public string Entitlement { get; set; }
        public string FullName { get; set; }
        public string Generation { get; set; }
        public string GivenName { get; set; }
        public string Initials { get; set; }
        public string RepresentativeEmail { get; set; }
        public string RepresentativeId { get; set; }
        public string RepresentativeName { get; set; }
        public string SerialNumber { get; set; }
        public string SurName { get; set; }
        public string TermsOfUse { get; set; }
        public string Title { get; set; }
        public string UID { get; set; }
        public string UserAddress { get; set; }
        public string UserCity { get; set; }
        public string UserCountry { get; set; }
        public string UserEmail { get; set; }
        public string UserFiscalId { get; set; }
        public long UserId { get; set; }
        public string UserLocation { get; set; }
        public string UserPostalCode { get; set; }
        public string UserState { get; set; }
        public int VersionNumber { get; set; }
    }
}
