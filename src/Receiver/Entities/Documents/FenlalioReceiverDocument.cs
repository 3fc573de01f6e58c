/*
 * A received document as flat fields, together with the receiving country, username and company,
 * its File entity and its signatures. FenlalioReceiverSignature adds nothing to Signature.
 */
using System;
using System.Collections.Generic;
using Fenlalio.CommonLibrary.Entities.Documents;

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
        /// <summary>
        /// File is the CommonLibrary document entity, not System.IO.File, which this file does not
        /// import.
        /// </summary>
        public File File { get; set; }
        /// <summary>
        /// Starts null, not empty.
        /// </summary>
        public List<FenlalioReceiverSignature> Signatures { get; set; }
    }

    public class FenlalioReceiverSignature : Signature
    {
    }
}
