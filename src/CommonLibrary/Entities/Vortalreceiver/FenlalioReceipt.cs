/*
 * Records a receipt for a package event: who acted, the procedure and buyer, the documents covered
 * and their count, the reply fields, and a time-stamp token with the hash it covers.
 * SubmitFenlalioPackage fills one and writes it with SerializeToXml, so receipt XML has this
 * type's full name as its root.
 */
using System;
using Fenlalio.CommonLibrary.Entities.Documents;

namespace Fenlalio.CommonLibrary.Entities.Vortalreceiver
{
    public enum ReceiptEventEnum
    {
        Submission,
        Withdrawal
    }

    public enum ReceiptScopeEnum
    {
        Procedure,
        Document
    }

    public enum MessageTypeEnum
    {
        Receipt,
        Notification
    }

    public class FenlalioReceipt : EntityBase
    {
        public string UniqueIdentifier { get; set; }
        /// <summary>
        /// SubmitFenlalioPackage sets CreatedDate and GeneratedTime to the same UTC time, taken
        /// from its timestamp.
        /// </summary>
        public DateTime CreatedDate { get; set; }
        public string CompanyThatExecute { get; set; }
        public string UserThatExecute { get; set; }
        public EntityList<Document> Documents { get; set; }
        /// <summary>
        /// Set from Documents.Count, so it counts documents across all envelopes: envelopes of 3
        /// and 2 documents give 5.
        /// </summary>
        public int NumberOfAttachements { get; set; }
        public string ProcedureReference { get; set; }
        public string ProcedureUniqueIdentifier { get; set; }
        public string BuyerCompany { get; set; }
        public string BuyerCountry { get; set; }
        public string ProviderName { get; set; }
        public DateTime GeneratedTime { get; set; }
        public string TimeStampToken { get; set; }
        public string HashData { get; set; }
        public ReceiptEventEnum ReceiptEvent { get; set; }
        public ReceiptScopeEnum Scope { get; set; }
        /// <summary>
        /// The nullable enums here keep null distinct from their first member, unlike the package's
        /// non-nullable enums.
        /// </summary>
        public ReplyTypeEnum? DocumentType { get; set; }
        /// <summary>
        /// Set to true when any listed document has IsSigned. An empty list gives false.
        /// </summary>
        public bool? IsSigned { get; set; }
        public string DocumentReference { get; set; }
        public string DocumentDescription { get; set; }
        public string LotsRepliedTo { get; set; }
        public SubmissionTypeEnum? SubmissionType { get; set; }
        public MessageTypeEnum? MessageType { get; set; }
    }
}
