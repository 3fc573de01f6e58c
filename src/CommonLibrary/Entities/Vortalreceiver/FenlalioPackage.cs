/*
 * Models a package sent to a procedure: names and references, purpose and state, the reply it
 * carries, the sender and destination parties, envelopes of documents, owners and a receipt.
 * SubmitFenlalioPackage loads one from XML and copies the sender, destination and reply fields
 * into a FenlalioReceipt. It also collects the documents of every envelope into that receipt.
 */
using Fenlalio.CommonLibrary.Entities.Documents;

namespace Fenlalio.CommonLibrary.Entities.Vortalreceiver
{
    /// <summary>
    /// Each enum in this file starts at 0 with its first member. An unset property or a missing XML
    /// element therefore reads as Submission, SubmittedInTime, Proposal or New.
    /// </summary>
    public enum FenlalioPackagePurposeEnum
    {
        Submission,
        Receipt
    }

    public enum FenlalioPackageStateEnum
    {
        SubmittedInTime,
        SubmittedLate
    }

    public enum ReplyTypeEnum
    {
        Proposal,
        Application
    }

    public enum SubmissionTypeEnum
    {
        New,
        Replacement
    }

    public class FenlalioPackage : EntityBase
    {
        public string PackageName { get; set; }
        public string PackageDescription { get; set; }
        public string PackageReference { get; set; }
        public FenlalioPackagePurposeEnum PackagePurpose { get; set; }
        public FenlalioPackageStateEnum PackageState { get; set; }
        public string RequestReference { get; set; }
        public string DocumentReference { get; set; }
        public string DocumentDescription { get; set; }
        public ReplyTypeEnum ReplyType { get; set; }
        public SubmissionTypeEnum SubmissionType { get; set; }
        public string LotsRepliedTo { get; set; }
        public bool RequestReceipt { get; set; }
        /// <summary>
        /// DeliverTo and From start null. SubmitFenlalioPackage reads both without a check, so
        /// package XML given to it must contain them or a NullReferenceException follows.
        /// </summary>
        public FenlalioPackageDestination DeliverTo { get; set; }
        public FenlalioPackageSender From { get; set; }
        /// <summary>
        /// Envelopes, and each envelope's Documents, must also be present for
        /// SubmitFenlalioPackage, which iterates them directly. Empty lists simply add no
        /// documents.
        /// </summary>
        public EntityList<Envelope> Envelopes { get; set; }
        public EntityList<Owner> PackageOwners { get; set; }
        public FenlalioReceipt Receipt { get; set; }
    }

    /// <summary>
    /// SubmitFenlalioPackage copies PartyName into the receipt's BuyerCompany and
    /// ProcedureDocumentId into its ProcedureReference.
    /// </summary>
    public class FenlalioPackageDestination : EntityBase
    {
        public string PartyName { get; set; }
        public string PartyUniqueIdentifier { get; set; }
        public string ProcedureDocumentId { get; set; }
        public string ProcedureProfileId { get; set; }
    }

    /// <summary>
    /// SubmitFenlalioPackage copies SenderCompanyCode, SenderUserCode and PartyName into the
    /// receipt's CompanyThatExecute, UserThatExecute and ProviderName.
    /// </summary>
    public class FenlalioPackageSender : EntityBase
    {
        public string PartyName { get; set; }
        public string PartyUniqueIdentifier { get; set; }
        public string PartyCountry { get; set; }
        public string PartyExternalId { get; set; }
        public string PartyExternalIdType { get; set; }
        public string SenderUserCode { get; set; }
        public string SenderCompanyCode { get; set; }
    }

    public class Envelope : EntityBase
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public EntityList<Document> Documents { get; set; }
    }
}
