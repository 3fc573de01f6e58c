/*
 * Wraps several remote clients (users, companies, certificate knowledge base, certificate
 * authority, receiver transfer) behind one service contract, and converts between a portable XML
 * layout and the library's package, document and receipt entities. Files named by callers are read
 * from and written to the folder given by the Repository app setting, and every path is checked by
 * ResolveRepositoryPath to stay inside that folder. Submissions run in a fixed order: a portable
 * XML file is parsed into an entity, the entity is serialised back into the repository, and only a
 * name or reference is sent to the receiver client. The receiver client lives in one field and is
 * rebuilt at the start of each call that uses it, while the other clients are created and disposed
 * inside each method.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.Xml;
using System.Xml.Serialization;
using Fenlalio.CommonLibrary.Common;
using Fenlalio.CommonLibrary.Entities;
using Fenlalio.CommonLibrary.Entities.Certificatekb;
using Fenlalio.CommonLibrary.Entities.Common;
using Fenlalio.CommonLibrary.Entities.Documents;
using Fenlalio.CommonLibrary.Entities.Vortalreceiver;
using Fenlalio.CommonLibrary.Exceptions;
using Fenlalio.CommonLibrary.Helpers;
using Fenlalio.CommonLibrary.Serialization;
using Fenlalio.CommonLibrary.Services.Contracts.Common;
using Fenlalio.CommonLibrary.SOA;
using Fenlalio.Receiver.Entities.Core;
using Fenlalio.Receiver.Entities.Documents;
using Fenlalio.Receiver.Entities.Helpers;
using Fenlalio.Receiver.Services.Contracts.Certificatekb;
using AlneDex.FenlalioCA.Client;
using AlneDex.Services.Community.Contracts.Users;
using System.Configuration;
using AlneDex.Services.Community.Contracts.Companies;

namespace PortableService
{
    /// <summary>
    /// Implements IServiceWithoutSTS. Apart from the shared receiver client field and the static
    /// repository folder it keeps no state, so each public method works only from its parameters,
    /// configuration and remote calls.
    /// </summary>
    public class ServiceWithoutSTS : IServiceWithoutSTS
    {
        /// <summary>
        /// Read once, when the type is first used. A missing Repository setting passes null to
        /// DirectoryInfo, which throws and shows up as a type initialisation failure on every later
        /// use of the class. GetFile builds its paths from this value, while the methods that write
        /// files read the setting again as a raw string.
        /// </summary>
        static System.IO.DirectoryInfo repositoryPath = new System.IO.DirectoryInfo(ConfigurationManager.AppSettings["Repository"]);

        /// <summary>
        /// Receiver transfer client shared by the methods of one instance. ClientFenlalioReceiver
        /// closes any previous client and replaces it, so callers must invoke that method first and
        /// must not rely on a channel surviving from one call to the next.
        /// </summary>
        private SvcPckDeliveryFileTransClient client;

        /// <summary>
        /// Sends one pending certificate request to the users service and returns the id the
        /// service assigned to it.
        /// </summary>
        public long CreateCertificateRequest(long userId, long prospectUserId, string destinationDirectory, byte[] certificaterequestData, ApplicationNamesEnum applicationName, string user, string companyCode)
        {
            // Result for the failure path. Any exception in the try block is swallowed and 0 is
            // returned, so callers see 0 rather than an exception. This covers an empty
            // CreatedEntities list, a failing remote call or a failing dispose.
            long idCertificaterequest = 0;

            try
            {
                // The request info identifies the calling application, user and company from the
                // parameters. The service therefore sees these codes, not the system identity used
                // by the certificate knowledge base methods further down.
                RequestMessageInfo requestInfo = new RequestMessageInfo();

                requestInfo.ApplicationName = applicationName;
                requestInfo.UserCode = user;
                requestInfo.CompanyCode = companyCode;

                AlneDex.Services.Community.Contracts.Users.CertificateRequestCreateDataContract certificaterequest = new AlneDex.Services.Community.Contracts.Users.CertificateRequestCreateDataContract();

                certificaterequest.BinaryData = certificaterequestData;
                // A new request always starts as Pending. The destination directory and the raw
                // request bytes are passed on exactly as received.
                certificaterequest.CertificateRequestState = AlneDex.Services.Community.Contracts.Users.CertificateRequestStateDataContract.Pending;
                certificaterequest.DestinationDirectory = destinationDirectory;
                // A userId of 0 means no user: the property is left at its default instead of
                // being set.
                if (userId != 0)
                {
                    certificaterequest.UserId = userId;
                }

                // The service takes a list even for a single request. Exactly one entity is added
                // here, which is why the result is read from index 0 of CreatedEntities.
                CustomListDataContract<AlneDex.Services.Community.Contracts.Users.CertificateRequestCreateDataContract> certificateRequests = new CustomListDataContract<AlneDex.Services.Community.Contracts.Users.CertificateRequestCreateDataContract>();
                certificateRequests.Add(certificaterequest);

                CUDCertificateRequestResponseMessage responseMessage = null;
                // The client is disposed when control leaves the block, including on the return
                // below. If disposal itself throws, the outer catch turns that into the 0 result
                // as well.
                using (UsersServiceClient client = new UsersServiceClient())
                {
                    // The message carries only EntitiesToCreate, so this is a create-only CUD
                    // call.
                    CUDCertificateRequestRequestMessage requestMessage = new CUDCertificateRequestRequestMessage(requestInfo);

                    requestMessage.EntitiesToCreate = certificateRequests;
                    responseMessage = client.CUDCertificateRequest(requestMessage);
                    // Returning inside the using block hands back the first created entity's Id
                    // before the client is closed. For example, a reply listing one entity with Id
                    // 42 returns 42.
                    return responseMessage.CreatedEntities.Items[0].Id;
                }
            }
            catch { }

            return idCertificaterequest;
        }

        /// <summary>
        /// Creates approved memberships for one user, one in each listed company, in a single CUD
        /// request. It uses the client passed in and does not dispose it. The method returns true
        /// once the call completes and otherwise throws, so it never returns false.
        /// </summary>
        private bool CreateMemberships(AlneDex.Services.Community.Contracts.Users.UsersServiceClient client, long[] privateMembershipCompanyIds, long userId, RequestMessageInfo info)
        {
            bool success = false;
            try
            {
                CustomListDataContract<AlneDex.Services.Community.Contracts.Users.MembershipCreateDataContract> memberships = new CustomListDataContract<AlneDex.Services.Community.Contracts.Users.MembershipCreateDataContract>();

                // One membership per array entry, in array order. An empty array sends an empty
                // list and duplicate company ids produce duplicate entries. A null array fails
                // here and is rethrown as the wrapped exception below.
                for (int i = 0; i < privateMembershipCompanyIds.Length; i++)
                {
                    AlneDex.Services.Community.Contracts.Users.MembershipCreateDataContract membership = new AlneDex.Services.Community.Contracts.Users.MembershipCreateDataContract();
                    membership.CompanyId = privateMembershipCompanyIds[i];
                    membership.UserId = userId;
                    // State is set to Approved directly, so the request asks for no pending step
                    // for these memberships.
                    membership.State = MembershipStateDataContract.Approved;
                    memberships.Add(membership);
                }

                CUDMembershipRequestMessage requestMessage = new CUDMembershipRequestMessage(info);

                requestMessage.EntitiesToCreate = memberships;
                // The response is not inspected. Success means only that the call returned without
                // throwing.
                client.CUDMembership(requestMessage);
                success = true;
            }
            catch (Exception ex)
            {
                // Passes the caught exception's message and its InnerException to
                // FenlalioBaseException, with an empty second argument.
                throw new FenlalioBaseException(ex.Message, "", ex.InnerException);
            }
            return success;
        }

        /// <summary>
        /// Looks up a company through the companies service, sending the vat argument as the Code
        /// field. The service's QueryResult is returned as is, with no local check for a missing
        /// company.
        /// </summary>
        public AlneDex.Services.Community.Contracts.Companies.CompanyDataContract GetCompanyByCode(string vat, ApplicationNamesEnum applicationName, string user, string companyCode)
        {
            RequestMessageInfo RequestInfo = new RequestMessageInfo();

            RequestInfo.ApplicationName = applicationName;
            RequestInfo.UserCode = user;
            RequestInfo.CompanyCode = companyCode;
            GetCompanyByCodeResponseMessage responseMessage = null;
            using (CompaniesServiceClient client = new CompaniesServiceClient())
            {
                // The client is disposed after QueryResult is read, because the return happens
                // inside the using block.
                GetCompanyByCodeRequestMessage requestMessage = new GetCompanyByCodeRequestMessage(RequestInfo);
                requestMessage.Code = vat;
                responseMessage = client.GetCompanyByCode(requestMessage);
                return responseMessage.QueryResult;
            }
        }

        /// <summary>
        /// Closes the previous receiver client, if there is one, and stores a fresh one in the
        /// field. Every receiver-facing method calls this first, so each call runs on a new
        /// channel. Close on a faulted WCF channel throws, and that exception reaches the caller
        /// before the new client is created.
        /// </summary>
        public void ClientFenlalioReceiver()
        {          
            if (client != null)
            {
                client.Close();
            }
            client = new SvcPckDeliveryFileTransClient();

        }

        /// <summary>
        /// Forwards the string to the receiver client's GenerateTimestampFromData and returns the
        /// RFC 3161 response object as the client gives it.
        /// </summary>
        public RFC3161TSA GenerateTimestampFromData(string data)
        {
            ClientFenlalioReceiver();
            return client.GenerateTimestampFromData(data);
        }

        /// <summary>
        /// Same pattern as GenerateTimestampFromData, but it goes to GenerateTimestampFromHash. No
        /// hashing and no format check happen here.
        /// </summary>
        public RFC3161TSA GenerateTimestampFromHash(string data)
        {
            ClientFenlalioReceiver();
            return client.GenerateTimestampFromHash(data);

        }

        /// <summary>
        /// First step of the chunked upload: forwards the MD5 hash and the file name to the
        /// receiver client and returns its response. This class keeps no upload state, so the
        /// caller must supply the hash used by UploadFileChunk and ConfirmUpload on each call.
        /// </summary>
        public PrepareToUploadFileResp PrepareToUploadFile(String md5FileHash, String filename)
        {
            ClientFenlalioReceiver();
            PrepareToUploadFileResp resp = client.PrepareToUploadFile(md5FileHash, filename);
            return resp;
        }

        /// <summary>
        /// Forwards one chunk together with its index and stated length. chunkDataLength travels
        /// separately from chunkData, and nothing here checks the two against each other.
        /// </summary>
        public UploadFileChunkResp UploadFileChunk(String internalHash, int chunkIndex, byte[] chunkData, int chunkDataLength)
        {
            ClientFenlalioReceiver();
            UploadFileChunkResp resp = client.UploadFileChunk(internalHash, chunkIndex, chunkData, chunkDataLength);
            return resp;
        }

        /// <summary>
        /// Final upload step, forwarding the hash and the file name. The client is recreated before
        /// each of the three steps, so the steps share no channel and are linked here only through
        /// the arguments passed.
        /// </summary>
        public ConfirmUploadResp ConfirmUpload(String internalHash, String fileName)
        {
            ClientFenlalioReceiver();
            ConfirmUploadResp resp = client.ConfirmUpload(internalHash, fileName);
            return resp;
        }

        /// <summary>
        /// Reads a repository file as text. The name is appended to the folder path with a
        /// backslash and then checked against the folder. Example: folder C:\Repo and name pkg.xml
        /// give root C:\Repo\ and path C:\Repo\pkg.xml, which is read. The name ..\other.xml
        /// resolves to C:\other.xml and is refused with UnauthorizedAccessException.
        /// </summary>
        public string GetFile(string fileHashName)
        {
            // The root always gets exactly one trailing backslash. A sibling folder whose name
            // merely begins with the repository name, such as C:\Repo2, therefore fails the prefix
            // check.
            string root = repositoryPath.FullName.TrimEnd('\\') + "\\";
            string path = ResolveRepositoryPath(root, repositoryPath.FullName + "\\" + fileHashName);
            // File.ReadAllText detects the encoding from a byte order mark and otherwise reads
            // UTF-8. A missing file throws FileNotFoundException.
            string file = System.IO.File.ReadAllText(path);
            return file;
        }

        /// <summary>
        /// Turns path into a full path, resolving . and .. segments, and returns it only if it
        /// starts with the full form of root, ignoring case. A null or empty root falls back to the
        /// process's current directory.
        /// </summary>
        private static string ResolveRepositoryPath(string root, string path)
        {
            // Path.GetFullPath also normalises the separators and relative segments of root, so a
            // relative Repository setting is resolved against the current directory.
            string rootPath = string.IsNullOrEmpty(root) ? Directory.GetCurrentDirectory() : Path.GetFullPath(root);
            string fullPath = Path.GetFullPath(path);
            // Ordinal, case-insensitive prefix test on the resolved strings. Because the resolved
            // forms are compared, a name containing .. is judged by where it finally points, not
            // by its text.
            if (!fullPath.StartsWith(rootPath, StringComparison.OrdinalIgnoreCase))
            {
                throw new UnauthorizedAccessException("The requested path is outside the repository folder.");
            }
            return fullPath;
        }

        /// <summary>
        /// Builds a FenlalioPackage from a portable envelope file in the repository; entityXML is a
        /// file name passed to GetFile, not XML text. The package gets one envelope with one
        /// Document per DocumentReceiver element. Purpose, state, receipt request and the empty
        /// party names are fixed values. A missing required tag makes the [0] lookup return null,
        /// so the InnerText access throws. Malformed numbers, booleans, dates or enum names throw
        /// from the conversions.
        /// </summary>
        private FenlalioPackage PortableEnvelopeToFenlalioPackage(string entityXML)
        {
            string xmlTemp = GetFile(entityXML);

            System.Xml.XmlDocument doc = new XmlDocument();
            // LoadXml requires a single well-formed document; malformed text throws XmlException
            // before any field is read.
            doc.LoadXml(xmlTemp);
                        
            // Only the first FenlalioEnvelope in the file is read. If there is none, the cast
            // yields null and the first property read below throws NullReferenceException.
            XmlElement declaracaoOmnibus = (XmlElement)doc.GetElementsByTagName("FenlalioEnvelope")[0];
            FenlalioPackage package = new FenlalioPackage();
            package.PackageDescription = declaracaoOmnibus.GetElementsByTagName("ProposalDescription")[0].InnerText;
            package.PackageName = "";
            package.PackagePurpose = FenlalioPackagePurposeEnum.Receipt;
            package.PackageReference = declaracaoOmnibus.GetElementsByTagName("ProposalReference")[0].InnerText;
            package.PackageState = FenlalioPackageStateEnum.SubmittedInTime;
            package.RequestReference = declaracaoOmnibus.GetElementsByTagName("RequestReference")[0].InnerText;
            package.DocumentReference = declaracaoOmnibus.GetElementsByTagName("DocumentReference")[0].InnerText;
            package.DocumentDescription = declaracaoOmnibus.GetElementsByTagName("DocumentDescription")[0].InnerText;
            package.ReplyType = (ReplyTypeEnum)Enum.Parse(typeof(ReplyTypeEnum), declaracaoOmnibus.GetElementsByTagName("ReplyType")[0].InnerText);
            package.SubmissionType = (SubmissionTypeEnum)Enum.Parse(typeof(SubmissionTypeEnum), declaracaoOmnibus.GetElementsByTagName("SubmissionType")[0].InnerText);
            package.LotsRepliedTo = "";
            package.RequestReceipt = true;
            package.DeliverTo = new FenlalioPackageDestination();
            package.DeliverTo.PartyName = "";
            package.DeliverTo.PartyUniqueIdentifier = "";
            package.DeliverTo.ProcedureDocumentId = declaracaoOmnibus.GetElementsByTagName("ProcedureReference")[0].InnerText;
            package.DeliverTo.ProcedureProfileId = "";

            package.Envelopes = new EntityList<Envelope>();
            // The envelope name is the fixed text Proposta and its description is empty; only its
            // Id comes from the file.
            Envelope mainEnvelope = new Envelope();
            // This is a descendant search, so it returns the first Id anywhere below the envelope
            // element. The envelope's own Id must therefore precede the Id elements inside
            // DocumentReceiver, Signature and certificate entries. Convert.ToInt64 throws
            // FormatException on non-numeric text and OverflowException beyond the long range.
            mainEnvelope.Id = Convert.ToInt64(declaracaoOmnibus.GetElementsByTagName("Id")[0].InnerText);
            mainEnvelope.Name = "Proposta";
            mainEnvelope.Description = "";
            // Searched on the whole document rather than on the envelope. The first Documents
            // element in the file supplies the list even if it sits outside FenlalioEnvelope.
            XmlElement envelopeDocuments = (XmlElement)doc.GetElementsByTagName("Documents")[0];
            mainEnvelope.Documents = new EntityList<Document>();
            // The element list is queried again on every iteration. Zero DocumentReceiver elements
            // yield an envelope with an empty Documents list rather than an error.
            for (int i = 0; i < envelopeDocuments.GetElementsByTagName("DocumentReceiver").Count; i++)
            {
                Document envelopeDocument = new Document();
                XmlElement envelopeDocumentXml = (XmlElement)envelopeDocuments.GetElementsByTagName("DocumentReceiver")[i];
                // Lookups on envelopeDocumentXml also search the nested File and Signatures
                // content. The document's own Id, Description, FileId and Name must therefore come
                // before those of its File and signatures, or the nested values are taken instead.
                envelopeDocument.Id = Convert.ToInt64(envelopeDocumentXml.GetElementsByTagName("Id")[0].InnerText);
                envelopeDocument.Description = envelopeDocumentXml.GetElementsByTagName("Description")[0].InnerText;
                envelopeDocument.FileId = envelopeDocumentXml.GetElementsByTagName("FileId")[0].InnerText;
                // Convert.ToBoolean accepts true and false in any letter case and throws
                // FormatException on other text such as 1 or yes.
                envelopeDocument.IsCompressed = Convert.ToBoolean(envelopeDocumentXml.GetElementsByTagName("IsCompressed")[0].InnerText);
                envelopeDocument.IsEncrypted = Convert.ToBoolean(envelopeDocumentXml.GetElementsByTagName("IsEncrypted")[0].InnerText);
                envelopeDocument.IsSigned = Convert.ToBoolean(envelopeDocumentXml.GetElementsByTagName("IsSigned")[0].InnerText);
                // Content is referenced by FileId rather than embedded. Hence no serialised
                // content, KeyLocation File and state New, whatever the input says.
                envelopeDocument.HasSerializedContent = false;
                envelopeDocument.KeyLocation = "File";
                envelopeDocument.Name = envelopeDocumentXml.GetElementsByTagName("Name")[0].InnerText;
                envelopeDocument.Size = Convert.ToInt64(envelopeDocumentXml.GetElementsByTagName("Size")[0].InnerText);
                envelopeDocument.State = DocumentStateEnum.New;
                envelopeDocument.Type = "";
                // Convert.ToDateTime parses with the current culture, so a date written in another
                // culture's format can be misread or rejected. ISO 8601 text parses in any
                // culture.
                envelopeDocument.UploadedDateTime = Convert.ToDateTime(envelopeDocumentXml.GetElementsByTagName("UploadedDateTime")[0].InnerText);

                // Takes the first File below the document. Its own Description, FileId, Hash,
                // HashSha1 and Name are read from it, and Storage is fixed to File.
                XmlElement fileInfo = (XmlElement)envelopeDocumentXml.GetElementsByTagName("File")[0];
                envelopeDocument.File = new Fenlalio.CommonLibrary.Entities.Documents.File();
                envelopeDocument.File.Description = fileInfo.GetElementsByTagName("Description")[0].InnerText;
                envelopeDocument.File.FileId = fileInfo.GetElementsByTagName("FileId")[0].InnerText;
                envelopeDocument.File.Hash = fileInfo.GetElementsByTagName("Hash")[0].InnerText;
                envelopeDocument.File.HashSha1 = fileInfo.GetElementsByTagName("HashSha1")[0].InnerText;
                envelopeDocument.File.Name = fileInfo.GetElementsByTagName("Name")[0].InnerText;
                envelopeDocument.File.State = FileStateEnum.New;
                envelopeDocument.File.Storage = "File";

                // Set when any signature of this document reports an embedded signature. It is
                // reset for each document, so one document's flag never carries over to the next.
                bool existsEmbedded = false;

                // For encrypted documents, both the document's and the file's FileId are replaced
                // by EncryptedFileId, discarding the ids read above. An EncryptedFileId element
                // must exist at both levels or the lookup throws.
                if (envelopeDocument.IsEncrypted)
                {
                    envelopeDocument.FileId = envelopeDocumentXml.GetElementsByTagName("EncryptedFileId")[0].InnerText;
                    envelopeDocument.File.FileId = fileInfo.GetElementsByTagName("EncryptedFileId")[0].InnerText;
                }

                // Unlike the other lookups, this one tolerates absence. XmlNodeList returns null
                // for an index past its end, so a document without Signatures leaves its
                // Signatures property untouched.
                XmlElement signaturesListXml = (XmlElement)envelopeDocumentXml.GetElementsByTagName("Signatures")[0];
                

                if (signaturesListXml != null)
                {
                    envelopeDocument.Signatures = new EntityList<Signature>();
                    // Each SignatureReceiver becomes one Signature, in document order. Its values
                    // come from the first matching descendant of that element.
                    for (int j = 0; j < signaturesListXml.GetElementsByTagName("SignatureReceiver").Count; j++)
                    {
                        Signature signature = new Signature();
                        // Picks the j-th SignatureReceiver below Signatures, in document order.
                        XmlElement signatureListItem = (XmlElement)signaturesListXml.GetElementsByTagName("SignatureReceiver")[j];
                        signature.FileId = signatureListItem.GetElementsByTagName("FileId")[0].InnerText;
                        signature.Hash = signatureListItem.GetElementsByTagName("Hash")[0].InnerText;
                        signature.HashSha1 = signatureListItem.GetElementsByTagName("HashSha1")[0].InnerText; 
                        signature.Name = signatureListItem.GetElementsByTagName("Name")[0].InnerText; 
                        signature.Storage = signatureListItem.GetElementsByTagName("Storage")[0].InnerText; 
                        // Signature ids and flags go through the same Convert calls as the
                        // document fields, with the same exceptions on malformed text.
                        signature.Id = Convert.ToInt64(signatureListItem.GetElementsByTagName("Id")[0].InnerText);
                        signature.IsTimeStamp = Convert.ToBoolean(signatureListItem.GetElementsByTagName("IsTimeStamp")[0].InnerText);
                        signature.SignedBy = signatureListItem.GetElementsByTagName("SignedBy")[0].InnerText; 
                        // One true value among the signatures is enough to mark the whole document
                        // as having an embedded signature.
                        signature.HasEmbeddedSignature = Convert.ToBoolean(signatureListItem.GetElementsByTagName("HasEmbeddedSignature")[0].InnerText);
                        if (signature.HasEmbeddedSignature == true)
                        {
                            existsEmbedded = true;
                        }

                        // Every signature must carry a BusinessCertificate element with all the
                        // fields read below. If one is missing, the code throws rather than
                        // leaving the certificate empty.
                        XmlElement businessCertificate = (XmlElement)signatureListItem.GetElementsByTagName("BusinessCertificate")[0];
                        signature.BusinessCertificate = new Fenlalio.CommonLibrary.Entities.Certificatekb.BusinessCertificate();
                        signature.BusinessCertificate.Id = Convert.ToInt64(businessCertificate.GetElementsByTagName("Id")[0].InnerText);
                        signature.BusinessCertificate.Subject = businessCertificate.GetElementsByTagName("Subject")[0].InnerText;
                        signature.BusinessCertificate.Issuer = businessCertificate.GetElementsByTagName("Issuer")[0].InnerText;
                        signature.BusinessCertificate.ValidFrom = Convert.ToDateTime(businessCertificate.GetElementsByTagName("ValidFrom")[0].InnerText);
                        signature.BusinessCertificate.ValidTo = Convert.ToDateTime(businessCertificate.GetElementsByTagName("ValidTo")[0].InnerText);
                        signature.BusinessCertificate.RegisterUser = Convert.ToBoolean(businessCertificate.GetElementsByTagName("RegisterUser")[0].InnerText);
                        signature.BusinessCertificate.RegisterCompany = Convert.ToBoolean(businessCertificate.GetElementsByTagName("RegisterCompany")[0].InnerText);
                        signature.BusinessCertificate.AuthenticateUser = Convert.ToBoolean(businessCertificate.GetElementsByTagName("AuthenticateUser")[0].InnerText);
                        signature.BusinessCertificate.SignDocuments = Convert.ToBoolean(businessCertificate.GetElementsByTagName("SignDocuments")[0].InnerText);
                        signature.BusinessCertificate.SignDocumentsWithRepresentation = Convert.ToBoolean(businessCertificate.GetElementsByTagName("SignDocumentsWithRepresentation")[0].InnerText);
                        signature.BusinessCertificate.DataEncryption = Convert.ToBoolean(businessCertificate.GetElementsByTagName("DataEncryption")[0].InnerText);
                        // The XML element is named Recognized while the entity property is
                        // IsRecognized. FenlalioReceiptToPortableXML writes the same element name
                        // back.
                        signature.BusinessCertificate.IsRecognized = Convert.ToBoolean(businessCertificate.GetElementsByTagName("Recognized")[0].InnerText);
                        // Enum.Parse accepts a member name (case-sensitive) or a numeric string.
                        // An unknown name throws ArgumentException; a number outside the defined
                        // members is accepted unchanged.
                        signature.BusinessCertificate.Validity = (ValidityEnum)Enum.Parse(typeof(ValidityEnum), businessCertificate.GetElementsByTagName("Validity")[0].InnerText);
                        signature.BusinessCertificate.CertificateSerialNumber = businessCertificate.GetElementsByTagName("CertificateSerialNumber")[0].InnerText;
                        signature.BusinessCertificate.KeyUsage = businessCertificate.GetElementsByTagName("KeyUsage")[0].InnerText;
                        signature.BusinessCertificate.CRLAddress = businessCertificate.GetElementsByTagName("CRLAddress")[0].InnerText;
                        signature.BusinessCertificate.ThumbPrint = businessCertificate.GetElementsByTagName("ThumbPrint")[0].InnerText;
                        signature.BusinessCertificate.CertificateQualificationType = (CertificateQualificationTypeEnum)Enum.Parse(typeof(CertificateQualificationTypeEnum), businessCertificate.GetElementsByTagName("CertificateQualificationType")[0].InnerText);
                        // Certificate bytes arrive as Base64 text; invalid Base64 throws
                        // FormatException.
                        signature.BusinessCertificate.BinaryData = Convert.FromBase64String(businessCertificate.GetElementsByTagName("BinaryData")[0].InnerText);
                       
                        envelopeDocument.Signatures.Add(signature);
                    }
                }
                // Applied after the signature loop, so a document with no Signatures element ends
                // up with false.
                envelopeDocument.HasEmbeddedSignature = existsEmbedded;
                // Each document gets exactly one owner of type User. Its code is the first
                // UserCode below the envelope element, so every document gets the same code.
                envelopeDocument.Owners = new EntityList<Owner>();
                Owner owner = new Owner();
                owner.OwnerType = "User";
                // Read from the envelope element, not from the document, for each document in
                // turn.
                owner.Code = declaracaoOmnibus.GetElementsByTagName("UserCode")[0].InnerText;
                envelopeDocument.Owners.Add(owner);

                // Documents keep the order of their DocumentReceiver elements.
                mainEnvelope.Documents.Add(envelopeDocument);
            }

            package.Envelopes.Add(mainEnvelope);

            package.From = new FenlalioPackageSender();
            package.From.PartyCountry = declaracaoOmnibus.GetElementsByTagName("Country")[0].InnerText;
            package.From.PartyExternalId = declaracaoOmnibus.GetElementsByTagName("CompanyCode")[0].InnerText;
            package.From.PartyExternalIdType = "CompanyCode";
            package.From.PartyName = "";
            package.From.PartyUniqueIdentifier = "";
            package.From.SenderUserCode = declaracaoOmnibus.GetElementsByTagName("UserCode")[0].InnerText;
            package.From.SenderCompanyCode = declaracaoOmnibus.GetElementsByTagName("CompanyCode")[0].InnerText;
            package.Receipt = null;
            package.PackageOwners = new EntityList<Owner>();
            // The sender fields set above take Country, CompanyCode and UserCode from the first
            // matches below the envelope. The company code fills both PartyExternalId and
            // SenderCompanyCode, and the receipt starts out null.
            return package;
        }

        /// <summary>
        /// Converts the receiver's receipt XML into the portable FenlalioReceiverReceipt layout and
        /// returns it as a string. It first deserialises the receipt, then writes every field as a
        /// child element in a fixed order. Booleans are lowercased, dates use the round-trip o
        /// format, and the audit fields are generated here. The output is the root element alone,
        /// without an XML declaration.
        /// </summary>
        private string FenlalioReceiptToPortableXML(string receiptXML)
        {
            FenlalioReceipt successReceipt = new FenlalioReceipt();
            // Fragment conformance lets the reader accept text that is not one document with a
            // single root, such as several top-level elements. Skipping whitespace and comments
            // means Read stops only on meaningful nodes.
            XmlReaderSettings xmlReaderSettings = new XmlReaderSettings()
            {
                ConformanceLevel = ConformanceLevel.Fragment,
                IgnoreWhitespace = true,
                IgnoreComments = true
            };

            // The StringReader wraps the receipt text; a null receiptXML makes its constructor
            // throw ArgumentNullException.
            using (XmlReader xmlReader = XmlReader.Create(new StringReader(receiptXML), xmlReaderSettings))
            {
                // Scans every node. Each element named with the receipt's full type name is handed
                // to DeserializeFromXml on the same object, so when there are several, the last
                // one populates the receipt last. If none is found, the receipt keeps its
                // constructor values and the reads below run on those.
                while (xmlReader.Read())
                {
                    // The name is compared in full, including its dotted prefix, and only on
                    // element nodes, so end tags with the same name are skipped.
                    if (xmlReader.Name.Equals("Fenlalio.CommonLibrary.Entities.Vortalreceiver.FenlalioReceipt") && xmlReader.NodeType == System.Xml.XmlNodeType.Element)
                    {
                        successReceipt.DeserializeFromXml(xmlReader);
                    }
                }
                xmlReader.Close();
            }

            // The document serves as a factory for elements; the receipt element is attached to it
            // only at the end.
            XmlDocument doc = new XmlDocument();
            XmlElement receiptElement = doc.CreateElement("FenlalioReceiverReceipt");

            XmlElement isAccessingPersistenceNode = doc.CreateElement("IsAccessingPersistence");
            // bool.ToString gives True or False; lowering it gives the true and false spelling of
            // XML Schema booleans. The same lowering is applied to every flag below except the
            // receipt-level IsSigned.
            isAccessingPersistenceNode.AppendChild(doc.CreateTextNode(successReceipt.IsAccessingPersistence.ToString().ToLower()));
            receiptElement.AppendChild(isAccessingPersistenceNode);

            XmlElement avoidPersistNode = doc.CreateElement("AvoidPersist");
            avoidPersistNode.AppendChild(doc.CreateTextNode(successReceipt.AvoidPersist.ToString().ToLower()));
            receiptElement.AppendChild(avoidPersistNode);

            XmlElement wasNewNode = doc.CreateElement("WasNew");
            wasNewNode.AppendChild(doc.CreateTextNode(successReceipt.WasNew.ToString().ToLower()));
            receiptElement.AppendChild(wasNewNode);

            XmlElement isDirtyNode = doc.CreateElement("IsDirty");
            isDirtyNode.AppendChild(doc.CreateTextNode(successReceipt.IsDirty.ToString().ToLower()));
            receiptElement.AppendChild(isDirtyNode);

            XmlElement updateChildrenNode = doc.CreateElement("UpdateChildren");
            updateChildrenNode.AppendChild(doc.CreateTextNode(successReceipt.UpdateChildren.ToString().ToLower()));
            receiptElement.AppendChild(updateChildrenNode);

            XmlElement runtimeStateNode = doc.CreateElement("RuntimeState");
            runtimeStateNode.AppendChild(doc.CreateTextNode(successReceipt.RuntimeState.ToString()));
            receiptElement.AppendChild(runtimeStateNode);

            XmlElement idNode = doc.CreateElement("Id");
            idNode.AppendChild(doc.CreateTextNode(successReceipt.Id.ToString()));
            receiptElement.AppendChild(idNode);

            // AuditIsVisible is written as true at every level, whatever the receipt holds.
            XmlElement auditIsVisibleNode = doc.CreateElement("AuditIsVisible");
            auditIsVisibleNode.AppendChild(doc.CreateTextNode("true"));
            receiptElement.AppendChild(auditIsVisibleNode);

            // Audit dates are not copied from the receipt. CreateDate and VersionDate take the
            // current UTC time at the moment each is written, in the round-trip form
            // yyyy-MM-ddTHH:mm:ss.fffffffZ. Two calls for the same receipt therefore give
            // different values, and the two elements can differ by a few ticks.
            XmlElement createDateNode = doc.CreateElement("CreateDate");
            createDateNode.AppendChild(doc.CreateTextNode(DateTime.UtcNow.ToString("o")));
            receiptElement.AppendChild(createDateNode);

            XmlElement createTransactionIdNode = doc.CreateElement("CreateTransactionId");
            createTransactionIdNode.AppendChild(doc.CreateTextNode(new Guid().ToString()));
            receiptElement.AppendChild(createTransactionIdNode);

            XmlElement versionDateNode = doc.CreateElement("VersionDate");
            versionDateNode.AppendChild(doc.CreateTextNode(DateTime.UtcNow.ToString("o")));
            receiptElement.AppendChild(versionDateNode);

            // VersionNumber is fixed at 0 at every level.
            XmlElement versionNumberNode = doc.CreateElement("VersionNumber");
            versionNumberNode.AppendChild(doc.CreateTextNode("0"));
            receiptElement.AppendChild(versionNumberNode);

            XmlElement versionTransactionIdNode = doc.CreateElement("VersionTransactionId");
            versionTransactionIdNode.AppendChild(doc.CreateTextNode(new Guid().ToString()));
            receiptElement.AppendChild(versionTransactionIdNode);

            XmlElement uniqueIdentifier = doc.CreateElement("UniqueIdentifier");
            // Reference-type receipt fields such as UniqueIdentifier go to CreateTextNode
            // directly, with none of the fallback text used for the optional signature fields
            // further down.
            uniqueIdentifier.AppendChild(doc.CreateTextNode(successReceipt.UniqueIdentifier));
            receiptElement.AppendChild(uniqueIdentifier);

            XmlElement createdDate = doc.CreateElement("CreatedDate");
            // CreatedDate is the receipt's own value, unlike CreateDate above, which is generated
            // now.
            createdDate.AppendChild(doc.CreateTextNode(successReceipt.CreatedDate.ToString("o")));
            receiptElement.AppendChild(createdDate);

            XmlElement companyThatExecute = doc.CreateElement("CompanyThatExecute");
            companyThatExecute.AppendChild(doc.CreateTextNode(successReceipt.CompanyThatExecute));
            receiptElement.AppendChild(companyThatExecute);

            XmlElement userThatExecute = doc.CreateElement("UserThatExecute");
            userThatExecute.AppendChild(doc.CreateTextNode(successReceipt.UserThatExecute));
            receiptElement.AppendChild(userThatExecute);

            // Collects one DocumentReceiver element per receipt document, in list order; a null
            // Documents list throws at Count.
            XmlElement documentListNode = doc.CreateElement("Documents");

            for (int i = 0; i < successReceipt.Documents.Count; i++)
            {
                // These element names match what PortableEnvelopeToFenlalioPackage and
                // PortableXMLToFenlalioReceiverDocument read. DocumentReceiver and
                // SignatureReceiver are the tags the portable layout uses for documents and
                // signatures.
                XmlElement documentNode = doc.CreateElement("DocumentReceiver");

                XmlElement isAccessingPersistenceXml = doc.CreateElement("IsAccessingPersistence"); //NOSONAR
                isAccessingPersistenceXml.AppendChild(doc.CreateTextNode(successReceipt.Documents[i].IsAccessingPersistence.ToString().ToLower()));
                documentNode.AppendChild(isAccessingPersistenceXml);

                XmlElement avoidPersistXml = doc.CreateElement("AvoidPersist"); //NOSONAR
                avoidPersistXml.AppendChild(doc.CreateTextNode(successReceipt.Documents[i].AvoidPersist.ToString().ToLower()));
                documentNode.AppendChild(avoidPersistXml);

                XmlElement wasNewXml = doc.CreateElement("WasNew"); //NOSONAR
                wasNewXml.AppendChild(doc.CreateTextNode(successReceipt.Documents[i].WasNew.ToString().ToLower()));
                documentNode.AppendChild(wasNewXml);

                XmlElement isDirtyXml = doc.CreateElement("IsDirty"); //NOSONAR
                isDirtyXml.AppendChild(doc.CreateTextNode(successReceipt.Documents[i].IsDirty.ToString().ToLower()));
                documentNode.AppendChild(isDirtyXml);

                XmlElement updateChildrenXml = doc.CreateElement("UpdateChildren"); //NOSONAR
                updateChildrenXml.AppendChild(doc.CreateTextNode(successReceipt.Documents[i].UpdateChildren.ToString().ToLower()));
                documentNode.AppendChild(updateChildrenXml);

                XmlElement runtimeStateXml = doc.CreateElement("RuntimeState"); //NOSONAR
                runtimeStateXml.AppendChild(doc.CreateTextNode(successReceipt.Documents[i].RuntimeState.ToString()));
                documentNode.AppendChild(runtimeStateXml);

                XmlElement idXml = doc.CreateElement("Id"); //NOSONAR
                idXml.AppendChild(doc.CreateTextNode(successReceipt.Documents[i].Id.ToString()));
                documentNode.AppendChild(idXml);

                XmlElement auditIsVisibleXml = doc.CreateElement("AuditIsVisible"); //NOSONAR
                auditIsVisibleXml.AppendChild(doc.CreateTextNode("true"));
                documentNode.AppendChild(auditIsVisibleXml);

                XmlElement createDateXml = doc.CreateElement("CreateDate"); //NOSONAR
                createDateXml.AppendChild(doc.CreateTextNode(DateTime.UtcNow.ToString("o")));
                documentNode.AppendChild(createDateXml);

                XmlElement createTransactionIdXml = doc.CreateElement("CreateTransactionId"); //NOSONAR
                createTransactionIdXml.AppendChild(doc.CreateTextNode(new Guid().ToString()));
                documentNode.AppendChild(createTransactionIdXml);

                XmlElement versionDateXml = doc.CreateElement("VersionDate"); //NOSONAR
                versionDateXml.AppendChild(doc.CreateTextNode(DateTime.UtcNow.ToString("o")));
                documentNode.AppendChild(versionDateXml);

                XmlElement versionTransactionIdXml = doc.CreateElement("VersionTransactionId"); //NOSONAR
                versionTransactionIdXml.AppendChild(doc.CreateTextNode(new Guid().ToString()));
                documentNode.AppendChild(versionTransactionIdXml);

                XmlElement versionNumberXml = doc.CreateElement("VersionNumber"); //NOSONAR
                versionNumberXml.AppendChild(doc.CreateTextNode("0"));
                documentNode.AppendChild(versionNumberXml);

                XmlElement fileIdXml = doc.CreateElement("FileId"); //NOSONAR
                // ToString on these string properties throws NullReferenceException when a value
                // is null. FileId, Name, Description, Type and KeyLocation must therefore be set
                // on every receipt document.
                fileIdXml.AppendChild(doc.CreateTextNode(successReceipt.Documents[i].FileId.ToString()));
                documentNode.AppendChild(fileIdXml);

                XmlElement nameXml = doc.CreateElement("Name"); //NOSONAR
                nameXml.AppendChild(doc.CreateTextNode(successReceipt.Documents[i].Name.ToString()));
                documentNode.AppendChild(nameXml);

                XmlElement descriptionXml = doc.CreateElement("Description"); //NOSONAR
                descriptionXml.AppendChild(doc.CreateTextNode(successReceipt.Documents[i].Description.ToString()));
                documentNode.AppendChild(descriptionXml);

                XmlElement typeXml = doc.CreateElement("Type"); //NOSONAR
                typeXml.AppendChild(doc.CreateTextNode(successReceipt.Documents[i].Type.ToString()));
                documentNode.AppendChild(typeXml);

                XmlElement keyLocationXml = doc.CreateElement("KeyLocation"); //NOSONAR
                keyLocationXml.AppendChild(doc.CreateTextNode(successReceipt.Documents[i].KeyLocation.ToString()));
                documentNode.AppendChild(keyLocationXml);

                XmlElement sizeXml = doc.CreateElement("Size"); //NOSONAR
                sizeXml.AppendChild(doc.CreateTextNode(successReceipt.Documents[i].Size.ToString()));
                documentNode.AppendChild(sizeXml);

                XmlElement isSignedXml = doc.CreateElement("IsSigned"); //NOSONAR
                isSignedXml.AppendChild(doc.CreateTextNode(successReceipt.Documents[i].IsSigned.ToString().ToLower()));
                documentNode.AppendChild(isSignedXml);

                XmlElement isEncryptedXml = doc.CreateElement("IsEncrypted"); //NOSONAR
                isEncryptedXml.AppendChild(doc.CreateTextNode(successReceipt.Documents[i].IsEncrypted.ToString().ToLower()));
                documentNode.AppendChild(isEncryptedXml);

                XmlElement isCompressedXml = doc.CreateElement("IsCompressed"); //NOSONAR
                isCompressedXml.AppendChild(doc.CreateTextNode(successReceipt.Documents[i].IsCompressed.ToString().ToLower()));
                documentNode.AppendChild(isCompressedXml);

                XmlElement uploadedDateTimeXml = doc.CreateElement("UploadedDateTime"); //NOSONAR
                uploadedDateTimeXml.AppendChild(doc.CreateTextNode(successReceipt.Documents[i].UploadedDateTime.ToString("o")));
                documentNode.AppendChild(uploadedDateTimeXml);

                // Country and VatNumber are not taken from the receipt; each element holds its own
                // name as text.
                XmlElement countryXml = doc.CreateElement("Country"); //NOSONAR
                countryXml.AppendChild(doc.CreateTextNode("Country"));
                documentNode.AppendChild(countryXml);
                XmlElement vatNumberXml = doc.CreateElement("VatNumber"); //NOSONAR
                vatNumberXml.AppendChild(doc.CreateTextNode("VatNumber"));
                documentNode.AppendChild(vatNumberXml);

                // The File block mirrors the document block: the same audit elements, then the
                // file's name, ids, hashes, storage and DocumentFileId. A document without a File
                // throws here.
                XmlElement fileXml = doc.CreateElement("File"); //NOSONAR

                XmlElement fileIsAccessingPersistenceXml = doc.CreateElement("IsAccessingPersistence"); //NOSONAR
                fileIsAccessingPersistenceXml.AppendChild(doc.CreateTextNode(successReceipt.Documents[i].File.IsAccessingPersistence.ToString().ToLower()));
                fileXml.AppendChild(fileIsAccessingPersistenceXml);

                XmlElement fileAvoidPersistXml = doc.CreateElement("AvoidPersist"); //NOSONAR
                fileAvoidPersistXml.AppendChild(doc.CreateTextNode(successReceipt.Documents[i].File.AvoidPersist.ToString().ToLower()));
                fileXml.AppendChild(fileAvoidPersistXml);

                XmlElement fileWasNewXml = doc.CreateElement("WasNew"); //NOSONAR
                fileWasNewXml.AppendChild(doc.CreateTextNode(successReceipt.Documents[i].File.WasNew.ToString().ToLower()));
                fileXml.AppendChild(fileWasNewXml);

                XmlElement fileIsDirtyXml = doc.CreateElement("IsDirty"); //NOSONAR
                fileIsDirtyXml.AppendChild(doc.CreateTextNode(successReceipt.Documents[i].File.IsDirty.ToString().ToLower()));
                fileXml.AppendChild(fileIsDirtyXml);

                XmlElement fileUpdateChildrenXml = doc.CreateElement("UpdateChildren"); //NOSONAR
                fileUpdateChildrenXml.AppendChild(doc.CreateTextNode(successReceipt.Documents[i].File.UpdateChildren.ToString().ToLower()));
                fileXml.AppendChild(fileUpdateChildrenXml);

                XmlElement fileRuntimeStateXml = doc.CreateElement("RuntimeState"); //NOSONAR
                fileRuntimeStateXml.AppendChild(doc.CreateTextNode(successReceipt.Documents[i].File.RuntimeState.ToString()));
                fileXml.AppendChild(fileRuntimeStateXml);

                XmlElement fileEntityIdXml = doc.CreateElement("Id"); //NOSONAR
                fileEntityIdXml.AppendChild(doc.CreateTextNode(successReceipt.Documents[i].File.Id.ToString()));
                fileXml.AppendChild(fileEntityIdXml);

                XmlElement fileAuditIsVisibleXml = doc.CreateElement("AuditIsVisible"); //NOSONAR
                fileAuditIsVisibleXml.AppendChild(doc.CreateTextNode("true"));
                fileXml.AppendChild(fileAuditIsVisibleXml);

                XmlElement fileCreateDateXml = doc.CreateElement("CreateDate"); //NOSONAR
                fileCreateDateXml.AppendChild(doc.CreateTextNode(DateTime.UtcNow.ToString("o")));
                fileXml.AppendChild(fileCreateDateXml);

                XmlElement fileCreateTransactionIdXml = doc.CreateElement("CreateTransactionId"); //NOSONAR
                fileCreateTransactionIdXml.AppendChild(doc.CreateTextNode(new Guid().ToString()));
                fileXml.AppendChild(fileCreateTransactionIdXml);

                XmlElement fileVersionDateXml = doc.CreateElement("VersionDate"); //NOSONAR
                fileVersionDateXml.AppendChild(doc.CreateTextNode(DateTime.UtcNow.ToString("o")));
                fileXml.AppendChild(fileVersionDateXml);

                XmlElement fileVersionTransactionIdXml = doc.CreateElement("VersionTransactionId"); //NOSONAR
                fileVersionTransactionIdXml.AppendChild(doc.CreateTextNode(new Guid().ToString()));
                fileXml.AppendChild(fileVersionTransactionIdXml);

                XmlElement fileVersionNumberXml = doc.CreateElement("VersionNumber"); //NOSONAR
                fileVersionNumberXml.AppendChild(doc.CreateTextNode("0"));
                fileXml.AppendChild(fileVersionNumberXml);

                XmlElement fileFileNameXml = doc.CreateElement("Name"); //NOSONAR
                fileFileNameXml.AppendChild(doc.CreateTextNode(successReceipt.Documents[i].File.Name.ToString()));
                fileXml.AppendChild(fileFileNameXml);

                XmlElement fileFileIdXml = doc.CreateElement("FileId"); //NOSONAR
                fileFileIdXml.AppendChild(doc.CreateTextNode(successReceipt.Documents[i].File.FileId.ToString()));
                fileXml.AppendChild(fileFileIdXml);

                XmlElement fileDescriptionXml = doc.CreateElement("Description"); //NOSONAR
                fileDescriptionXml.AppendChild(doc.CreateTextNode(successReceipt.Documents[i].File.Description.ToString()));
                fileXml.AppendChild(fileDescriptionXml);

                XmlElement fileHashXml = doc.CreateElement("Hash"); //NOSONAR
                fileHashXml.AppendChild(doc.CreateTextNode(successReceipt.Documents[i].File.Hash.ToString()));
                fileXml.AppendChild(fileHashXml);

                XmlElement fileHashSha1Xml = doc.CreateElement("HashSha1"); //NOSONAR
                fileHashSha1Xml.AppendChild(doc.CreateTextNode(successReceipt.Documents[i].File.HashSha1.ToString()));
                fileXml.AppendChild(fileHashSha1Xml);

                XmlElement fileStorageXml = doc.CreateElement("Storage"); //NOSONAR
                fileStorageXml.AppendChild(doc.CreateTextNode(successReceipt.Documents[i].File.Storage.ToString()));
                fileXml.AppendChild(fileStorageXml);

                XmlElement fileDocumentFileIdXml = doc.CreateElement("DocumentFileId"); //NOSONAR
                fileDocumentFileIdXml.AppendChild(doc.CreateTextNode(successReceipt.Documents[i].File.DocumentFileId.ToString()));
                fileXml.AppendChild(fileDocumentFileIdXml);


                // The File element is appended after the document's own fields, so it follows
                // VatNumber in the output.
                documentNode.AppendChild(fileXml);


                XmlElement signaturesXml = doc.CreateElement("Signatures"); //NOSONAR
                // A null Signatures list throws at Count; an empty list still writes an empty
                // Signatures element.
                for (int j = 0; j < successReceipt.Documents[i].Signatures.Count; j++)
                {
                    XmlElement signatureNode = doc.CreateElement("SignatureReceiver"); //NOSONAR

                    XmlElement signatureIsAccessingPersistenceXml = doc.CreateElement("IsAccessingPersistence"); //NOSONAR
                    signatureIsAccessingPersistenceXml.AppendChild(doc.CreateTextNode(successReceipt.Documents[i].Signatures[j].IsAccessingPersistence.ToString().ToLower()));
                    signatureNode.AppendChild(signatureIsAccessingPersistenceXml);


                    XmlElement signatureAvoidPersistXml = doc.CreateElement("AvoidPersist"); //NOSONAR
                    signatureAvoidPersistXml.AppendChild(doc.CreateTextNode(successReceipt.Documents[i].Signatures[j].AvoidPersist.ToString().ToLower()));
                    signatureNode.AppendChild(signatureAvoidPersistXml);

                    XmlElement signatureWasNewXml = doc.CreateElement("WasNew"); //NOSONAR
                    signatureWasNewXml.AppendChild(doc.CreateTextNode(successReceipt.Documents[i].Signatures[j].WasNew.ToString().ToLower()));
                    signatureNode.AppendChild(signatureWasNewXml);

                    XmlElement signatureIsDirtyXml = doc.CreateElement("IsDirty"); //NOSONAR
                    signatureIsDirtyXml.AppendChild(doc.CreateTextNode(successReceipt.Documents[i].Signatures[j].IsDirty.ToString().ToLower()));
                    signatureNode.AppendChild(signatureIsDirtyXml);

                    XmlElement signatureUpdateChildrenXml = doc.CreateElement("UpdateChildren"); //NOSONAR
                    signatureUpdateChildrenXml.AppendChild(doc.CreateTextNode(successReceipt.Documents[i].Signatures[j].UpdateChildren.ToString().ToLower()));
                    signatureNode.AppendChild(signatureUpdateChildrenXml);

                    XmlElement signatureRuntimeStateXml = doc.CreateElement("RuntimeState"); //NOSONAR
                    signatureRuntimeStateXml.AppendChild(doc.CreateTextNode(successReceipt.Documents[i].Signatures[j].RuntimeState.ToString()));
                    signatureNode.AppendChild(signatureRuntimeStateXml);

                    XmlElement signatureIdXml = doc.CreateElement("Id"); //NOSONAR
                    signatureIdXml.AppendChild(doc.CreateTextNode(successReceipt.Documents[i].Signatures[j].Id.ToString()));
                    signatureNode.AppendChild(signatureIdXml);

                    XmlElement signatureAuditIsVisibleXml = doc.CreateElement("AuditIsVisible"); //NOSONAR
                    signatureAuditIsVisibleXml.AppendChild(doc.CreateTextNode("true"));
                    signatureNode.AppendChild(signatureAuditIsVisibleXml);

                    XmlElement signatureCreateDateXml = doc.CreateElement("CreateDate"); //NOSONAR
                    signatureCreateDateXml.AppendChild(doc.CreateTextNode(DateTime.UtcNow.ToString("o")));
                    signatureNode.AppendChild(signatureCreateDateXml);

                    XmlElement signatureCreateTransactionIdXml = doc.CreateElement("CreateTransactionId"); //NOSONAR
                    signatureCreateTransactionIdXml.AppendChild(doc.CreateTextNode(new Guid().ToString()));
                    signatureNode.AppendChild(signatureCreateTransactionIdXml);

                    XmlElement signatureVersionDateXml = doc.CreateElement("VersionDate"); //NOSONAR
                    signatureVersionDateXml.AppendChild(doc.CreateTextNode(DateTime.UtcNow.ToString("o")));
                    signatureNode.AppendChild(signatureVersionDateXml);

                    XmlElement signatureVersionTransactionIdXml = doc.CreateElement("VersionTransactionId"); //NOSONAR
                    signatureVersionTransactionIdXml.AppendChild(doc.CreateTextNode(new Guid().ToString()));
                    signatureNode.AppendChild(signatureVersionTransactionIdXml);

                    XmlElement signatureVersionNumberXml = doc.CreateElement("VersionNumber"); //NOSONAR
                    signatureVersionNumberXml.AppendChild(doc.CreateTextNode("0"));
                    signatureNode.AppendChild(signatureVersionNumberXml);


                    XmlElement signatureFileIdXml = doc.CreateElement("FileId"); //NOSONAR
                    signatureFileIdXml.AppendChild(doc.CreateTextNode(successReceipt.Documents[i].Signatures[j].FileId.ToString()));
                    signatureNode.AppendChild(signatureFileIdXml);

                    XmlElement signatureNameXml = doc.CreateElement("Name"); //NOSONAR
                    signatureNameXml.AppendChild(doc.CreateTextNode(successReceipt.Documents[i].Signatures[j].Name.ToString()));
                    signatureNode.AppendChild(signatureNameXml);

                    XmlElement signatureDescriptionXml = doc.CreateElement("Description"); //NOSONAR
                    // Optional signature fields (Description, SignedBy, ValidationError,
                    // OCSPAddress, OCSPRequest) are null-checked. A null value is written as the
                    // element's own name rather than as an empty element.
                    if (successReceipt.Documents[i].Signatures[j].Description != null)
                        signatureDescriptionXml.AppendChild(doc.CreateTextNode(successReceipt.Documents[i].Signatures[j].Description.ToString()));
                    else
                        signatureDescriptionXml.AppendChild(doc.CreateTextNode("Description"));
                    signatureNode.AppendChild(signatureDescriptionXml);

                    XmlElement signatureSignedByXml = doc.CreateElement("SignedBy"); //NOSONAR
                    if (successReceipt.Documents[i].Signatures[j].SignedBy != null)
                        signatureSignedByXml.AppendChild(doc.CreateTextNode(successReceipt.Documents[i].Signatures[j].SignedBy.ToString()));
                    else
                        signatureSignedByXml.AppendChild(doc.CreateTextNode("SignedBy"));
                    signatureNode.AppendChild(signatureSignedByXml);

                    XmlElement signatureHashXml = doc.CreateElement("Hash"); //NOSONAR
                    signatureHashXml.AppendChild(doc.CreateTextNode(successReceipt.Documents[i].Signatures[j].Hash.ToString()));
                    signatureNode.AppendChild(signatureHashXml);

                    XmlElement signatureHashSha1Xml = doc.CreateElement("HashSha1"); //NOSONAR
                    signatureHashSha1Xml.AppendChild(doc.CreateTextNode(successReceipt.Documents[i].Signatures[j].HashSha1.ToString()));
                    signatureNode.AppendChild(signatureHashSha1Xml);

                    XmlElement signatureHasEmbeddedSignatureXml = doc.CreateElement("HasEmbeddedSignature"); //NOSONAR
                    signatureHasEmbeddedSignatureXml.AppendChild(doc.CreateTextNode(successReceipt.Documents[i].Signatures[j].HasEmbeddedSignature.ToString().ToLower()));
                    signatureNode.AppendChild(signatureHasEmbeddedSignatureXml);

                    XmlElement signatureIsTimeStampXml = doc.CreateElement("IsTimeStamp"); //NOSONAR
                    signatureIsTimeStampXml.AppendChild(doc.CreateTextNode(successReceipt.Documents[i].Signatures[j].IsTimeStamp.ToString().ToLower()));
                    signatureNode.AppendChild(signatureIsTimeStampXml);

                    XmlElement signatureIsFileValidXml = doc.CreateElement("IsFileValid"); //NOSONAR
                    signatureIsFileValidXml.AppendChild(doc.CreateTextNode(successReceipt.Documents[i].Signatures[j].IsFileValid.ToString().ToLower()));
                    signatureNode.AppendChild(signatureIsFileValidXml);

                    XmlElement signatureLastValidationXml = doc.CreateElement("LastValidation"); //NOSONAR
                    // LastValidation is written with plain ToString, without the o format used for
                    // the other dates.
                    signatureLastValidationXml.AppendChild(doc.CreateTextNode(successReceipt.Documents[i].Signatures[j].LastValidation.ToString()));
                    signatureNode.AppendChild(signatureLastValidationXml);

                    XmlElement signatureValidationErrorXml = doc.CreateElement("ValidationError"); //NOSONAR
                    if (successReceipt.Documents[i].Signatures[j].ValidationError != null)
                        signatureValidationErrorXml.AppendChild(doc.CreateTextNode(successReceipt.Documents[i].Signatures[j].ValidationError.ToString()));
                    else
                        signatureValidationErrorXml.AppendChild(doc.CreateTextNode("ValidationError"));
                    signatureNode.AppendChild(signatureValidationErrorXml);

                    XmlElement signatureStorageXml = doc.CreateElement("Storage"); //NOSONAR
                    signatureStorageXml.AppendChild(doc.CreateTextNode(successReceipt.Documents[i].Signatures[j].Storage.ToString()));
                    signatureNode.AppendChild(signatureStorageXml);

                    XmlElement signatureOCSPAddressXml = doc.CreateElement("OCSPAddress"); //NOSONAR
                    if (successReceipt.Documents[i].Signatures[j].OCSPAddress != null)
                        signatureOCSPAddressXml.AppendChild(doc.CreateTextNode(successReceipt.Documents[i].Signatures[j].OCSPAddress.ToString()));
                    else
                        signatureOCSPAddressXml.AppendChild(doc.CreateTextNode("OCSPAddress"));
                    signatureNode.AppendChild(signatureOCSPAddressXml);

                    XmlElement signatureOCSPRequestXml = doc.CreateElement("OCSPRequest"); //NOSONAR
                    if (successReceipt.Documents[i].Signatures[j].OCSPRequest != null)
                        signatureOCSPRequestXml.AppendChild(doc.CreateTextNode(successReceipt.Documents[i].Signatures[j].OCSPRequest.ToString()));
                    else
                        signatureOCSPRequestXml.AppendChild(doc.CreateTextNode("OCSPRequest"));
                    signatureNode.AppendChild(signatureOCSPRequestXml);


                    // Nested certificate element with the same audit block, then the certificate
                    // fields. Subject, Issuer, CertificateSerialNumber, KeyUsage, CRLAddress and
                    // ThumbPrint have no null check, while OCSPLocation falls back to its element
                    // name.
                    XmlElement signatureBusinessCertificateXml = doc.CreateElement("BusinessCertificate"); //NOSONAR

                    XmlElement businessCertificateIsAccessingPersistenceXml = doc.CreateElement("IsAccessingPersistence"); //NOSONAR
                    businessCertificateIsAccessingPersistenceXml.AppendChild(doc.CreateTextNode(successReceipt.Documents[i].Signatures[j].BusinessCertificate.IsAccessingPersistence.ToString().ToLower()));
                    signatureBusinessCertificateXml.AppendChild(businessCertificateIsAccessingPersistenceXml);

                    XmlElement businessCertificateAvoidPersistXml = doc.CreateElement("AvoidPersist"); //NOSONAR
                    businessCertificateAvoidPersistXml.AppendChild(doc.CreateTextNode(successReceipt.Documents[i].Signatures[j].BusinessCertificate.AvoidPersist.ToString().ToLower()));
                    signatureBusinessCertificateXml.AppendChild(businessCertificateAvoidPersistXml);

                    XmlElement businessCertificateWasNewXml = doc.CreateElement("WasNew"); //NOSONAR
                    businessCertificateWasNewXml.AppendChild(doc.CreateTextNode(successReceipt.Documents[i].Signatures[j].BusinessCertificate.WasNew.ToString().ToLower()));
                    signatureBusinessCertificateXml.AppendChild(businessCertificateWasNewXml);

                    XmlElement businessCertificateIsDirtyXml = doc.CreateElement("IsDirty"); //NOSONAR
                    businessCertificateIsDirtyXml.AppendChild(doc.CreateTextNode(successReceipt.Documents[i].Signatures[j].BusinessCertificate.IsDirty.ToString().ToLower()));
                    signatureBusinessCertificateXml.AppendChild(businessCertificateIsDirtyXml);

                    XmlElement businessCertificateUpdateChildrenXml = doc.CreateElement("UpdateChildren"); //NOSONAR
                    businessCertificateUpdateChildrenXml.AppendChild(doc.CreateTextNode(successReceipt.Documents[i].Signatures[j].BusinessCertificate.UpdateChildren.ToString().ToLower()));
                    signatureBusinessCertificateXml.AppendChild(businessCertificateUpdateChildrenXml);

                    XmlElement businessCertificateRuntimeStateXml = doc.CreateElement("RuntimeState"); //NOSONAR
                    businessCertificateRuntimeStateXml.AppendChild(doc.CreateTextNode(successReceipt.Documents[i].Signatures[j].BusinessCertificate.RuntimeState.ToString()));
                    signatureBusinessCertificateXml.AppendChild(businessCertificateRuntimeStateXml);

                    XmlElement businessCertificateIdXml = doc.CreateElement("Id"); //NOSONAR
                    businessCertificateIdXml.AppendChild(doc.CreateTextNode(successReceipt.Documents[i].Signatures[j].BusinessCertificate.Id.ToString()));
                    signatureBusinessCertificateXml.AppendChild(businessCertificateIdXml);

                    XmlElement businessCertificateAuditIsVisibleXml = doc.CreateElement("AuditIsVisible"); //NOSONAR
                    businessCertificateAuditIsVisibleXml.AppendChild(doc.CreateTextNode("true"));
                    signatureBusinessCertificateXml.AppendChild(businessCertificateAuditIsVisibleXml);

                    XmlElement businessCertificateCreateDateXml = doc.CreateElement("CreateDate"); //NOSONAR
                    businessCertificateCreateDateXml.AppendChild(doc.CreateTextNode(DateTime.UtcNow.ToString("o")));
                    signatureBusinessCertificateXml.AppendChild(businessCertificateCreateDateXml);

                    XmlElement businessCertificateCreateTransactionIdXml = doc.CreateElement("CreateTransactionId"); //NOSONAR
                    businessCertificateCreateTransactionIdXml.AppendChild(doc.CreateTextNode(new Guid().ToString()));
                    signatureBusinessCertificateXml.AppendChild(businessCertificateCreateTransactionIdXml);

                    XmlElement businessCertificateVersionDateXml = doc.CreateElement("VersionDate"); //NOSONAR
                    businessCertificateVersionDateXml.AppendChild(doc.CreateTextNode(DateTime.UtcNow.ToString("o")));
                    signatureBusinessCertificateXml.AppendChild(businessCertificateVersionDateXml);

                    XmlElement businessCertificateVersionTransactionIdXml = doc.CreateElement("VersionTransactionId"); //NOSONAR
                    businessCertificateVersionTransactionIdXml.AppendChild(doc.CreateTextNode(new Guid().ToString()));
                    signatureBusinessCertificateXml.AppendChild(businessCertificateVersionTransactionIdXml);

                    XmlElement businessCertificateVersionNumberXml = doc.CreateElement("VersionNumber"); //NOSONAR
                    businessCertificateVersionNumberXml.AppendChild(doc.CreateTextNode("0"));
                    signatureBusinessCertificateXml.AppendChild(businessCertificateVersionNumberXml);

                    XmlElement businessCertificateSubjectXml = doc.CreateElement("Subject"); //NOSONAR
                    businessCertificateSubjectXml.AppendChild(doc.CreateTextNode(successReceipt.Documents[i].Signatures[j].BusinessCertificate.Subject.ToString()));
                    signatureBusinessCertificateXml.AppendChild(businessCertificateSubjectXml);

                    XmlElement businessCertificateIssuerXml = doc.CreateElement("Issuer"); //NOSONAR
                    businessCertificateIssuerXml.AppendChild(doc.CreateTextNode(successReceipt.Documents[i].Signatures[j].BusinessCertificate.Issuer.ToString()));
                    signatureBusinessCertificateXml.AppendChild(businessCertificateIssuerXml);

                    XmlElement businessCertificateValidFromXml = doc.CreateElement("ValidFrom"); //NOSONAR
                    businessCertificateValidFromXml.AppendChild(doc.CreateTextNode(successReceipt.Documents[i].Signatures[j].BusinessCertificate.ValidFrom.ToString("o")));
                    signatureBusinessCertificateXml.AppendChild(businessCertificateValidFromXml);

                    XmlElement businessCertificateValidToXml = doc.CreateElement("ValidTo"); //NOSONAR
                    businessCertificateValidToXml.AppendChild(doc.CreateTextNode(successReceipt.Documents[i].Signatures[j].BusinessCertificate.ValidTo.ToString("o")));
                    signatureBusinessCertificateXml.AppendChild(businessCertificateValidToXml);

                    XmlElement businessCertificateRegisterUserXml = doc.CreateElement("RegisterUser"); //NOSONAR
                    businessCertificateRegisterUserXml.AppendChild(doc.CreateTextNode(successReceipt.Documents[i].Signatures[j].BusinessCertificate.RegisterUser.ToString().ToLower()));
                    signatureBusinessCertificateXml.AppendChild(businessCertificateRegisterUserXml);

                    XmlElement businessCertificateRegisterCompanyXml = doc.CreateElement("RegisterCompany"); //NOSONAR
                    businessCertificateRegisterCompanyXml.AppendChild(doc.CreateTextNode(successReceipt.Documents[i].Signatures[j].BusinessCertificate.RegisterCompany.ToString().ToLower()));
                    signatureBusinessCertificateXml.AppendChild(businessCertificateRegisterCompanyXml);

                    XmlElement businessCertificateAuthenticateUserXml = doc.CreateElement("AuthenticateUser"); //NOSONAR
                    businessCertificateAuthenticateUserXml.AppendChild(doc.CreateTextNode(successReceipt.Documents[i].Signatures[j].BusinessCertificate.AuthenticateUser.ToString().ToLower()));
                    signatureBusinessCertificateXml.AppendChild(businessCertificateAuthenticateUserXml);

                    XmlElement businessCertificateSignDocumentsXml = doc.CreateElement("SignDocuments"); //NOSONAR
                    businessCertificateSignDocumentsXml.AppendChild(doc.CreateTextNode(successReceipt.Documents[i].Signatures[j].BusinessCertificate.SignDocuments.ToString().ToLower()));
                    signatureBusinessCertificateXml.AppendChild(businessCertificateSignDocumentsXml);

                    XmlElement businessCertificateSignDocumentsWithRepresentationXml = doc.CreateElement("SignDocumentsWithRepresentation"); //NOSONAR
                    businessCertificateSignDocumentsWithRepresentationXml.AppendChild(doc.CreateTextNode(successReceipt.Documents[i].Signatures[j].BusinessCertificate.SignDocumentsWithRepresentation.ToString().ToLower()));
                    signatureBusinessCertificateXml.AppendChild(businessCertificateSignDocumentsWithRepresentationXml);

                    XmlElement businessCertificateDataEncryptionXml = doc.CreateElement("DataEncryption"); //NOSONAR
                    businessCertificateDataEncryptionXml.AppendChild(doc.CreateTextNode(successReceipt.Documents[i].Signatures[j].BusinessCertificate.DataEncryption.ToString().ToLower()));
                    signatureBusinessCertificateXml.AppendChild(businessCertificateDataEncryptionXml);

                    XmlElement businessCertificateRecognizedXml = doc.CreateElement("Recognized"); //NOSONAR
                    businessCertificateRecognizedXml.AppendChild(doc.CreateTextNode(successReceipt.Documents[i].Signatures[j].BusinessCertificate.IsRecognized.ToString().ToLower()));
                    signatureBusinessCertificateXml.AppendChild(businessCertificateRecognizedXml);

                    XmlElement businessCertificateValidityXml = doc.CreateElement("Validity"); //NOSONAR
                    businessCertificateValidityXml.AppendChild(doc.CreateTextNode(successReceipt.Documents[i].Signatures[j].BusinessCertificate.Validity.ToString()));
                    signatureBusinessCertificateXml.AppendChild(businessCertificateValidityXml);

                    XmlElement businessCertificateCertificateSerialNumberXml = doc.CreateElement("CertificateSerialNumber"); //NOSONAR
                    businessCertificateCertificateSerialNumberXml.AppendChild(doc.CreateTextNode(successReceipt.Documents[i].Signatures[j].BusinessCertificate.CertificateSerialNumber.ToString()));
                    signatureBusinessCertificateXml.AppendChild(businessCertificateCertificateSerialNumberXml);

                    XmlElement businessCertificateKeyUsageXml = doc.CreateElement("KeyUsage"); //NOSONAR
                    businessCertificateKeyUsageXml.AppendChild(doc.CreateTextNode(successReceipt.Documents[i].Signatures[j].BusinessCertificate.KeyUsage.ToString()));
                    signatureBusinessCertificateXml.AppendChild(businessCertificateKeyUsageXml);

                    XmlElement businessCertificateOCSPLocationXml = doc.CreateElement("OCSPLocation"); //NOSONAR
                    if (successReceipt.Documents[i].Signatures[j].BusinessCertificate.OCSPLocation != null)
                        businessCertificateOCSPLocationXml.AppendChild(doc.CreateTextNode(successReceipt.Documents[i].Signatures[j].BusinessCertificate.OCSPLocation.ToString()));
                    else
                        businessCertificateOCSPLocationXml.AppendChild(doc.CreateTextNode("OCSPLocation"));
                    signatureBusinessCertificateXml.AppendChild(businessCertificateOCSPLocationXml);

                    XmlElement businessCertificateCRLAddressXml = doc.CreateElement("CRLAddress"); //NOSONAR
                    businessCertificateCRLAddressXml.AppendChild(doc.CreateTextNode(successReceipt.Documents[i].Signatures[j].BusinessCertificate.CRLAddress.ToString()));
                    signatureBusinessCertificateXml.AppendChild(businessCertificateCRLAddressXml);

                    XmlElement businessCertificateThumbPrintXml = doc.CreateElement("ThumbPrint"); //NOSONAR
                    businessCertificateThumbPrintXml.AppendChild(doc.CreateTextNode(successReceipt.Documents[i].Signatures[j].BusinessCertificate.ThumbPrint.ToString()));
                    signatureBusinessCertificateXml.AppendChild(businessCertificateThumbPrintXml);

                    XmlElement businessCertificateCertificateQualificationTypeXml = doc.CreateElement("CertificateQualificationType"); //NOSONAR
                    businessCertificateCertificateQualificationTypeXml.AppendChild(doc.CreateTextNode(successReceipt.Documents[i].Signatures[j].BusinessCertificate.CertificateQualificationType.ToString()));
                    signatureBusinessCertificateXml.AppendChild(businessCertificateCertificateQualificationTypeXml);

                    XmlElement businessCertificateBinaryDataXml = doc.CreateElement("BinaryData"); //NOSONAR
                    // Certificate bytes go out as Base64, the same encoding
                    // PortableEnvelopeToFenlalioPackage decodes; a null BinaryData makes
                    // Convert.ToBase64String throw ArgumentNullException.
                    businessCertificateBinaryDataXml.AppendChild(doc.CreateTextNode(Convert.ToBase64String(successReceipt.Documents[i].Signatures[j].BusinessCertificate.BinaryData)));
                    signatureBusinessCertificateXml.AppendChild(businessCertificateBinaryDataXml);


                    // Link ids repeat values from the parent objects: the certificate's own Id
                    // here, and the signature's Id as DocumentSignaturesId below.
                    XmlElement signatureReceiverBusinessCertificateIdXml = doc.CreateElement("SignatureReceiverBusinessCertificateId"); //NOSONAR
                    signatureReceiverBusinessCertificateIdXml.AppendChild(doc.CreateTextNode(successReceipt.Documents[i].Signatures[j].BusinessCertificate.Id.ToString()));
                    signatureBusinessCertificateXml.AppendChild(signatureReceiverBusinessCertificateIdXml);


                    signatureNode.AppendChild(signatureBusinessCertificateXml);

                    XmlElement signatureDocumentSignaturesIdXml = doc.CreateElement("DocumentSignaturesId"); //NOSONAR
                    signatureDocumentSignaturesIdXml.AppendChild(doc.CreateTextNode(successReceipt.Documents[i].Signatures[j].Id.ToString()));
                    signatureNode.AppendChild(signatureDocumentSignaturesIdXml);

                    signaturesXml.AppendChild(signatureNode);



                }
                // Signatures follows File inside each DocumentReceiver, and the two link ids come
                // last.
                documentNode.AppendChild(signaturesXml);

                // PackageDeliveryReceiptDocumentsId comes from DocumentReceiverDocumentId, whereas
                // PackageDeliveryEntityDocumentsId is always 0.
                XmlElement packageDeliveryReceiptDocumentsIdXml = doc.CreateElement("PackageDeliveryReceiptDocumentsId"); //NOSONAR
                packageDeliveryReceiptDocumentsIdXml.AppendChild(doc.CreateTextNode(successReceipt.Documents[i].DocumentReceiverDocumentId.ToString()));
                documentNode.AppendChild(packageDeliveryReceiptDocumentsIdXml);

                XmlElement packageDeliveryEntityDocumentsIdXml = doc.CreateElement("PackageDeliveryEntityDocumentsId"); //NOSONAR
                packageDeliveryEntityDocumentsIdXml.AppendChild(doc.CreateTextNode("0"));
                documentNode.AppendChild(packageDeliveryEntityDocumentsIdXml);


                documentListNode.AppendChild(documentNode);
            }
            receiptElement.AppendChild(documentListNode);

            // Receipt-level fields follow the Documents list, and the order of these appends fixes
            // their position.
            XmlElement numberOfAttachementsXml = doc.CreateElement("NumberOfAttachements"); //NOSONAR
            numberOfAttachementsXml.AppendChild(doc.CreateTextNode(successReceipt.NumberOfAttachements.ToString()));
            receiptElement.AppendChild(numberOfAttachementsXml);

            XmlElement procedureReferenceXml = doc.CreateElement("ProcedureReference"); //NOSONAR
            procedureReferenceXml.AppendChild(doc.CreateTextNode(successReceipt.ProcedureReference));
            receiptElement.AppendChild(procedureReferenceXml);

            XmlElement procedureUniqueIdentifierXml = doc.CreateElement("ProcedureUniqueIdentifier"); //NOSONAR
            procedureUniqueIdentifierXml.AppendChild(doc.CreateTextNode(successReceipt.ProcedureUniqueIdentifier));
            receiptElement.AppendChild(procedureUniqueIdentifierXml);

            XmlElement buyerCompanyXml = doc.CreateElement("BuyerCompany"); //NOSONAR
            buyerCompanyXml.AppendChild(doc.CreateTextNode(successReceipt.BuyerCompany));
            receiptElement.AppendChild(buyerCompanyXml);

            XmlElement buyerCountryXml = doc.CreateElement("BuyerCountry"); //NOSONAR
            buyerCountryXml.AppendChild(doc.CreateTextNode(successReceipt.BuyerCountry));
            receiptElement.AppendChild(buyerCountryXml);

            XmlElement providerNameXml = doc.CreateElement("ProviderName"); //NOSONAR
            providerNameXml.AppendChild(doc.CreateTextNode(successReceipt.ProviderName));
            receiptElement.AppendChild(providerNameXml);

            XmlElement generatedTimeFieldXml = doc.CreateElement("GeneratedTimeField"); //NOSONAR
            // GeneratedTime and TimeStampToken are written under the element names
            // GeneratedTimeField and TimeStampResponseField, with the token text copied as the
            // receipt holds it.
            generatedTimeFieldXml.AppendChild(doc.CreateTextNode(successReceipt.GeneratedTime.ToString("o")));
            receiptElement.AppendChild(generatedTimeFieldXml);

            XmlElement timeStampResponseFieldXml = doc.CreateElement("TimeStampResponseField"); //NOSONAR
            timeStampResponseFieldXml.AppendChild(doc.CreateTextNode(successReceipt.TimeStampToken));
            receiptElement.AppendChild(timeStampResponseFieldXml);

            XmlElement hashDataXml = doc.CreateElement("HashData"); //NOSONAR 
            hashDataXml.AppendChild(doc.CreateTextNode(successReceipt.HashData));
            receiptElement.AppendChild(hashDataXml);

            XmlElement receiptEventXml = doc.CreateElement("ReceiptEvent"); //NOSONAR
            receiptEventXml.AppendChild(doc.CreateTextNode(successReceipt.ReceiptEvent.ToString()));
            receiptElement.AppendChild(receiptEventXml);

            XmlElement scopeXml = doc.CreateElement("Scope"); //NOSONAR
            scopeXml.AppendChild(doc.CreateTextNode(successReceipt.Scope.ToString()));
            receiptElement.AppendChild(scopeXml);

            XmlElement documentTypeXml = doc.CreateElement("DocumentType"); //NOSONAR
            // DocumentType, IsSigned and SubmissionType are nullable and read through Value, which
            // throws InvalidOperationException when empty. Only MessageType below checks HasValue,
            // writing empty text instead.
            documentTypeXml.AppendChild(doc.CreateTextNode(successReceipt.DocumentType.Value.ToString()));
            receiptElement.AppendChild(documentTypeXml);

            XmlElement receiptIsSignedXml = doc.CreateElement("IsSigned"); //NOSONAR
            // Written as bool.ToString returns it, with a capital first letter, because no ToLower
            // is applied to this flag.
            receiptIsSignedXml.AppendChild(doc.CreateTextNode(successReceipt.IsSigned.Value.ToString()));
            receiptElement.AppendChild(receiptIsSignedXml);

            XmlElement documentReferenceXml = doc.CreateElement("DocumentReference"); //NOSONAR
            documentReferenceXml.AppendChild(doc.CreateTextNode(successReceipt.DocumentReference));
            receiptElement.AppendChild(documentReferenceXml);

            XmlElement documentDescriptionXml = doc.CreateElement("DocumentDescription"); //NOSONAR
            documentDescriptionXml.AppendChild(doc.CreateTextNode(successReceipt.DocumentDescription));
            receiptElement.AppendChild(documentDescriptionXml);

            XmlElement lotsRepliedToXml = doc.CreateElement("LotsRepliedTo"); //NOSONAR
            lotsRepliedToXml.AppendChild(doc.CreateTextNode(successReceipt.LotsRepliedTo));
            receiptElement.AppendChild(lotsRepliedToXml);


            XmlElement submissionTypeXml = doc.CreateElement("SubmissionType"); //NOSONAR
            submissionTypeXml.AppendChild(doc.CreateTextNode(successReceipt.SubmissionType.Value.ToString()));
            receiptElement.AppendChild(submissionTypeXml);

            XmlElement messageTypeXml = doc.CreateElement("MessageType"); //NOSONAR
            if (successReceipt.MessageType.HasValue)
            {
                messageTypeXml.AppendChild(doc.CreateTextNode(successReceipt.MessageType.Value.ToString()));
            }
            else
            {
                messageTypeXml.AppendChild(doc.CreateTextNode(""));
            }
            receiptElement.AppendChild(messageTypeXml);

            XmlElement fenlalioEnvelopeReceiptIdXml = doc.CreateElement("FenlalioEnvelopeReceiptId"); //NOSONAR
            // FenlalioEnvelopeReceiptId is fixed at 0.
            fenlalioEnvelopeReceiptIdXml.AppendChild(doc.CreateTextNode("0"));
            receiptElement.AppendChild(fenlalioEnvelopeReceiptIdXml);
 

            // The receipt element becomes the document root only now, after all its children are
            // built.
            doc.AppendChild(receiptElement);

            // OuterXml yields the root element's markup without a declaration, because none was
            // added to the document.
            string result = doc.OuterXml;
 
            return result;
        }

        /// <summary>
        /// Reads a portable document file from the repository and deserialises it as a
        /// FenlalioReceiverDocument. The portable tag names for documents and signatures are first
        /// renamed to the entity names, so the markup matches the target type's elements.
        /// </summary>
        private FenlalioReceiverDocument PortableXMLToFenlalioReceiverDocument(string entityXML)
        {
            FenlalioReceiverDocument document = new FenlalioReceiverDocument();
            string xmlTemp = GetFile(entityXML);            
            // Plain text replacement matches only tags written exactly like this, with no
            // attributes, namespace prefix or inner whitespace. For example, <DocumentReceiver>
            // becomes <FenlalioReceiverDocument>, while <DocumentReceiver id="1"> stays as it is.
            // Opening and closing forms are both replaced, so the markup stays balanced.
            xmlTemp = xmlTemp.Replace("<DocumentReceiver>", "<FenlalioReceiverDocument>");
            xmlTemp = xmlTemp.Replace("</DocumentReceiver>", "</FenlalioReceiverDocument>");
            xmlTemp = xmlTemp.Replace("<SignatureReceiver>", "<FenlalioReceiverSignature>");
            xmlTemp = xmlTemp.Replace("</SignatureReceiver>", "</FenlalioReceiverSignature>");
            // The empty instance serves as the type template for the helper. The returned object
            // is cast back, so a result of another type throws InvalidCastException.
            document = (FenlalioReceiverDocument)DeserializeObjects.GetDeserializeObjectsFromString(document, xmlTemp);
            return document;
        }

        /// <summary>
        /// Maps a portable document file to a DocumentReceiver, writes it into the repository and
        /// returns the new file name rather than XML text. SubitDocReceiver passes that name on to
        /// the receiver client.
        /// </summary>
        private string PortableXMLToDocumentReceiverXML(string entityXML)
        {
            // Reading and tag renaming happen in PortableXMLToFenlalioReceiverDocument; this
            // method only maps the result.
            FenlalioReceiverDocument document = PortableXMLToFenlalioReceiverDocument(entityXML);

            DocumentReceiver doc = new DocumentReceiver();
            doc.Country = document.Country;
            // Both UserCode and Username receive the document's Username; CompanyCode and Country
            // are copied as given.
            doc.UserCode = document.Username;
            doc.Username = document.Username;
            doc.CompanyCode = document.CompanyCode;

            doc.Document = new Document();
            // The Document's Description and FileId are taken from the nested File, not from the
            // document level of the portable XML.
            doc.Document.Description = document.File.Description;
            doc.Document.FileId = document.File.FileId;
            doc.Document.HasSerializedContent = false;
            doc.Document.IsCompressed = document.IsCompressed;
            doc.Document.IsEncrypted = document.IsEncrypted;
            doc.Document.Size = document.Size;
            doc.Document.State = DocumentStateEnum.New;
            doc.Document.Type = document.Type;
            doc.Document.UploadedDateTime = document.UploadedDateTime;
            doc.Document.KeyLocation = document.KeyLocation;
            doc.Document.Name = document.Name;

            doc.Document.File = new Fenlalio.CommonLibrary.Entities.Documents.File();
            doc.Document.File.Description = document.File.Description;
            doc.Document.File.FileId = document.File.FileId;
            doc.Document.File.Hash = document.File.Hash;
            doc.Document.File.HashSha1 = document.File.HashSha1;
            doc.Document.File.Name = document.File.Name;
            doc.Document.File.State = FileStateEnum.New;
            doc.Document.File.Storage = document.File.Storage;
            doc.Document.IsSigned = document.IsSigned;

            bool existsEmbedded = false;
            // Signatures are copied only when the list has entries. With none, Document.Signatures
            // is left untouched and the embedded flag stays false. A null list throws at Count.
            if (document.Signatures.Count > 0)
            {
                doc.Document.Signatures = new EntityList<Signature>();
                // Each receiver signature becomes one library Signature, in list order, with a new
                // BusinessCertificate built from its certificate.
                foreach (FenlalioReceiverSignature receiverSignature in document.Signatures)
                {
                    Signature signature = new Signature();
                    // CertificateIssuer, FormatedDate and Validity are cleared and ValidityWarning
                    // is set to false rather than copied from the receiver signature.
                    signature.CertificateIssuer = null;
                    signature.Description = receiverSignature.Description;
                    signature.FileId = receiverSignature.FileId;
                    signature.FormatedDate = null;
                    if (receiverSignature.HasEmbeddedSignature)
                    {
                        existsEmbedded = true;
                    }
                    // A single embedded signature is enough to set the document-level flag applied
                    // after the loop.
                    signature.HasEmbeddedSignature = receiverSignature.HasEmbeddedSignature;
                    signature.Hash = receiverSignature.Hash;
                    signature.HashSha1 = receiverSignature.HashSha1;
                    signature.IsFileValid = receiverSignature.IsFileValid;
                    signature.IsTimeStamp = receiverSignature.IsTimeStamp;
                    signature.LastValidation = receiverSignature.LastValidation;
                    signature.Name = receiverSignature.Name;
                    signature.OCSPAddress = receiverSignature.OCSPAddress;
                    signature.OCSPRequest = receiverSignature.OCSPRequest;
                    signature.SignedBy = receiverSignature.SignedBy;
                    signature.Storage = receiverSignature.Storage;
                    signature.ValidationError = receiverSignature.ValidationError;
                    signature.Validity = null;
                    signature.ValidityWarning = false;

                    var receiverCertificate = receiverSignature.BusinessCertificate;
                    Fenlalio.CommonLibrary.Entities.Certificatekb.BusinessCertificate certificate = new Fenlalio.CommonLibrary.Entities.Certificatekb.BusinessCertificate();
                    // The certificate is attached before its fields are filled. The signature
                    // holds the same object, so the assignments below are visible through it.
                    signature.BusinessCertificate = certificate;
                    certificate.AuthenticateUser = receiverCertificate.AuthenticateUser;
                    certificate.BinaryData = receiverCertificate.BinaryData;
                    certificate.CertificateProfile = receiverCertificate.CertificateProfile;
                    // Enum values cross between the receiver and library enum types by name:
                    // ToString gives the member name and Enum.Parse looks it up. A name present in
                    // one enum but missing from the other throws ArgumentException, while an
                    // undefined value becomes a numeric string that parses unchanged.
                    certificate.CertificateQualificationType = (CertificateQualificationTypeEnum)Enum.Parse(typeof(CertificateQualificationTypeEnum), receiverCertificate.CertificateQualificationType.ToString());
                    certificate.CertificateSerialNumber = receiverCertificate.CertificateSerialNumber;
                    certificate.Code = receiverCertificate.Code;
                    certificate.CompanyAddress = receiverCertificate.CompanyAddress;
                    certificate.CompanyCity = receiverCertificate.CompanyCity;
                    certificate.CompanyCountry = receiverCertificate.CompanyCountry;
                    certificate.CompanyEmail = receiverCertificate.CompanyEmail;
                    certificate.CompanyFiscalId = receiverCertificate.CompanyFiscalId;
                    certificate.CompanyLocation = receiverCertificate.CompanyLocation;
                    certificate.CompanyName = receiverCertificate.CompanyName;
                    certificate.CompanyPostalCode = receiverCertificate.CompanyPostalCode;
                    certificate.CompanyState = receiverCertificate.CompanyState;
                    certificate.CRLAddress = receiverCertificate.CRLAddress;
                    certificate.DataEncryption = receiverCertificate.DataEncryption;
                    certificate.Department = receiverCertificate.Department;
                    certificate.DistinguishedNameQualifier = receiverCertificate.DistinguishedNameQualifier;
                    certificate.DomainComponent = receiverCertificate.DomainComponent;
                    certificate.Entitlement = receiverCertificate.Entitlement;
                    certificate.FullName = receiverCertificate.FullName;
                    certificate.Generation = receiverCertificate.Generation;
                    certificate.GivenName = receiverCertificate.GivenName;
                    certificate.Id = receiverCertificate.Id;
                    certificate.Initials = receiverCertificate.Initials;
                    certificate.IsRecognized = receiverCertificate.IsRecognized;
                    certificate.Issuer = receiverCertificate.Issuer;
                    certificate.KeyUsage = receiverCertificate.KeyUsage;
                    certificate.OCSPLocation = receiverCertificate.OCSPLocation;
                    certificate.RegisterCompany = receiverCertificate.RegisterCompany;
                    certificate.RegisterUser = receiverCertificate.RegisterUser;
                    certificate.RepresentativeEmail = receiverCertificate.RepresentativeEmail;
                    certificate.RepresentativeId = receiverCertificate.RepresentativeId;
                    certificate.RepresentativeName = receiverCertificate.RepresentativeName;
                    certificate.SerialNumber = receiverCertificate.SerialNumber;
                    certificate.SignDocuments = receiverCertificate.SignDocuments;
                    certificate.SignDocumentsWithRepresentation = receiverCertificate.SignDocumentsWithRepresentation;
                    certificate.Subject = receiverCertificate.Subject;
                    certificate.SurName = receiverCertificate.SurName;
                    certificate.TermsOfUse = receiverCertificate.TermsOfUse;
                    certificate.ThumbPrint = receiverCertificate.ThumbPrint;
                    certificate.Title = receiverCertificate.Title;
                    certificate.UID = receiverCertificate.UID;
                    certificate.UserAddress = receiverCertificate.UserAddress;
                    certificate.UserCity = receiverCertificate.UserCity;
                    certificate.UserCountry = receiverCertificate.UserCountry;
                    certificate.UserEmail = receiverCertificate.UserEmail;
                    certificate.UserFiscalId = receiverCertificate.UserFiscalId;
                    certificate.UserId = receiverCertificate.UserId;
                    certificate.UserLocation = receiverCertificate.UserLocation;
                    certificate.UserPostalCode = receiverCertificate.UserPostalCode;
                    certificate.UserState = receiverCertificate.UserState;
                    certificate.ValidFrom = receiverCertificate.ValidFrom;
                    // Validity crosses enum types by name in the same way as
                    // CertificateQualificationType.
                    certificate.Validity = (ValidityEnum)Enum.Parse(typeof(ValidityEnum), receiverCertificate.Validity.ToString());
                    certificate.ValidTo = receiverCertificate.ValidTo;
                    certificate.VersionNumber = receiverCertificate.VersionNumber;

                    doc.Document.Signatures.Add(signature);
                }
            }
            doc.Document.HasEmbeddedSignature = existsEmbedded;

            // The file name is the document name and the file hash joined by a hyphen. For
            // example, offer.pdf with hash ab12 gives offer.pdf-ab12. Saving the same name and
            // hash again writes to the same file.
            string newfilename = doc.Document.Name + "-" + doc.Document.File.Hash;

            // The raw Repository setting is joined to the name by plain concatenation, so the
            // setting's own trailing separator decides whether the name becomes a child of the
            // folder. The result is then checked with the setting as root.
            string path = ResolveRepositoryPath(System.Configuration.ConfigurationManager.AppSettings["Repository"], System.Configuration.ConfigurationManager.AppSettings["Repository"] + newfilename);

            // FileMode.Create overwrites an existing file of that name. The writer is flushed
            // before the stream closes, so the whole XML reaches the file.
            using (var stream = new FileStream(path, FileMode.Create))
            {
                using (var writer = XmlWriter.Create(stream))
                {
                    doc.SerializeToXml(writer);
                    writer.Flush();
                }
            }

            // Only the name is returned, and the file itself stays in the repository.
            return newfilename;
        }

        /// <summary>
        /// Submits a proposal in four steps. It parses the portable envelope file into a package,
        /// saves the package under its PackageReference in the repository, submits that reference,
        /// and converts the returned receipt to the portable layout. The receiver call gets only
        /// the reference string, so the file is fully written and closed by the nested using blocks
        /// before it.
        /// </summary>
        public SubmitProcedureResp SubmitProposal(string entityXML, string contractNoticeUID)
        {
            // The client is recreated before parsing, so the new client already exists when it is
            // first used after the file write.
            ClientFenlalioReceiver();
            FenlalioPackage Package = PortableEnvelopeToFenlalioPackage(entityXML);

            // PackageReference comes from the envelope's ProposalReference and becomes the file
            // name. A reference that resolves outside the repository is refused before anything is
            // written.
            string path = ResolveRepositoryPath(System.Configuration.ConfigurationManager.AppSettings["Repository"], System.Configuration.ConfigurationManager.AppSettings["Repository"] + Package.PackageReference);

            using (var stream = new FileStream(path, FileMode.Create))
            {
                using (var writer = XmlWriter.Create(stream))
                {
                    // SerializeToXml writes the whole package, including the envelopes, documents
                    // and signatures built by PortableEnvelopeToFenlalioPackage.
                    Package.SerializeToXml(writer);
                    writer.Flush();
                }
            }

            // Only the reference string is sent to the receiver client.
            SubmitProcedureResp resp = client.SubmitFenlalioPackage(Package.PackageReference);
            // The receipt XML in the response is replaced in place by its portable form. A
            // conversion failure throws after the package has already been submitted.
            resp.ReceiptXML = FenlalioReceiptToPortableXML(resp.ReceiptXML);
            return resp;
        }

        /// <summary>
        /// Converts the portable document file, saves it into the repository and sends the saved
        /// file name to the receiver. Nothing is returned, so a failure shows only as an exception.
        /// </summary>
        public void SubitDocReceiver(string entityXML)
        {
            ClientFenlalioReceiver();
            string document = PortableXMLToDocumentReceiverXML(entityXML);
            // The argument is the repository file name returned by
            // PortableXMLToDocumentReceiverXML, not the document XML.
            client.SubmitDocument(document);
        }

        /// <summary>
        /// Checks the basic procedure identification fields through EntitiesHelper. It returns
        /// IsValid true with an empty error list when the helper reports nothing, otherwise IsValid
        /// false with the helper's messages. Errors is initialised before the check, so callers
        /// never get a null list.
        /// </summary>
        public ResultData ValidateProcedure(string reference, string companyCode, string country, string username)
        {
            ResultData data = new ResultData();
            data.IsValid = false;
            data.Errors = new System.Collections.Generic.List<string>();

            FenlalioReceiverEnvelope envelope = new FenlalioReceiverEnvelope();

            envelope.Country = country;
            envelope.CompanyCode = companyCode;
            envelope.Username = username;
            envelope.ProcedureReference = reference;

            // Only Country, CompanyCode, Username and ProcedureReference are set on the envelope,
            // and they are all the helper's basic check receives.
            List<string> validationBasic = EntitiesHelper.ValidateFenlalioReceiverBasicInfo(envelope);

            // Any message from the helper marks the procedure invalid, and the helper's list
            // itself is returned as the errors.
            if (validationBasic.Count > 0)
            {
                data.Errors = validationBasic;
                return data;
            }
            else
            {
                data.IsValid = true;
                return data;
            }
        }

        /// <summary>
        /// Loads the procedure configuration for the reference from FileFactory and returns it
        /// serialised as a string.
        /// </summary>
        public string GetProcedureRules(string reference)
        {
            ProcedureRules prRules = FileFactory.GetProcedureConfiguration(reference);
            return DeserializeObjects.SerializeObject(prRules);
        }

        /// <summary>
        /// Fetches certificate data for a procedure request from the certificate authority client
        /// and returns the first byte array. An error message takes precedence over any data. A
        /// null or empty result gives null, and any arrays beyond the first are ignored.
        /// </summary>
        public byte[] GetCertificateData(string procedureRequestUID)
        {
            using (ClientFenlalioCA client = new ClientFenlalioCA())
            {
                string errorMessage;
                // Errors come back through the out parameter rather than as an exception, which is
                // why they are checked first.
                byte[][] result = client.GetCertificateData(procedureRequestUID, DocumentTypeDataContract.CertificateData, out errorMessage);


                if(!string.IsNullOrEmpty(errorMessage)){
                    // The remote error text becomes the message of a plain Exception, with no
                    // inner exception.
                    throw new Exception(errorMessage);
                }
                // IsNullOrEmpty is an extension method called on the array; a null or zero-length
                // result returns null to the caller.
                if (result.IsNullOrEmpty())
                {
                    return null;
                }
                return result[0];
            }
        }

        /// <summary>
        /// Copies each role of the procedure configuration into a DocumentRole, keeping the order.
        /// A configuration with an empty role list yields an empty list.
        /// </summary>
        public List<DocumentRole> GetProcedureRoles(string reference)
        {
            List<DocumentRole> roles = new List<DocumentRole>();
            ProcedureRules prRules = FileFactory.GetProcedureConfiguration(reference);
            foreach (ContractDocumentRole role in prRules.Roles)
            {
                DocumentRole r = new DocumentRole();
                r.Id = role.Id;
                r.IsMandatory = role.IsMandatory;
                r.RoleDescription = role.RoleDescription;
                r.RoleFamily = role.RoleFamily;
                r.EnvelopeName = role.EnvelopeName;
                r.MustSign = role.MustSign;
                r.MustEncrypt = role.MustEncrypt;
                roles.Add(r);
            }
            return roles;
        }

        /// <summary>
        /// ToList materialises the country sequence, so the caller gets a list independent of any
        /// further enumeration.
        /// </summary>
        public List<Country> GetCountryList()
        {
            return FileFactory.GetCountryList().ToList();
        }

        /// <summary>
        /// Creates a business certificate in the certificate knowledge base from the certificate
        /// bytes and the OCSP request bytes. The request carries the system application, company
        /// and user codes from CommonSettings, not a caller's identity. The client is disposed
        /// after the response is read.
        /// </summary>
        public BusinessCertificateReceiverDataContract BusinessCertificateCreate(byte[] certificateData, byte[] ocspRequestData)
        {
            using (CertificatekbServiceClient client = new CertificatekbServiceClient())
            {
                BusinessCertificateCreateRequestMessage requestMessage;
                BusinessCertificateCreateResponseMessage responseMessage;


                // The same system identity is built in each certificate knowledge base method
                // below.
                RequestMessageInfo info = new RequestMessageInfo { ApplicationName = Fenlalio.CommonLibrary.Common.CommonSettings.ApplicationName, CompanyCode = Fenlalio.CommonLibrary.Common.CommonSettings.SystemCompanyCode, UserCode = Fenlalio.CommonLibrary.Common.CommonSettings.SystemUserCode };
                requestMessage = new BusinessCertificateCreateRequestMessage(info);

                requestMessage.CertificateData = certificateData;
                requestMessage.OCSPRequestData = ocspRequestData;


                // Certificate bytes and OCSP bytes are forwarded unchanged, including null values.
                responseMessage = client.BusinessCertificateCreate(requestMessage);

                return responseMessage.Certificate;

            }
        }

        /// <summary>
        /// Same request as BusinessCertificateCreate, but it calls BusinessCertificateCreateXML and
        /// returns the certificate as the XML string from the response.
        /// </summary>
        public string BusinessCertificateCreateXML(byte[] certificateData, byte[] ocspRequestData)
        {
            using (CertificatekbServiceClient client = new CertificatekbServiceClient())
            {
                BusinessCertificateCreateXMLRequestMessage requestMessage;
                BusinessCertificateCreateXMLResponseMessage responseMessage;


                RequestMessageInfo info = new RequestMessageInfo { ApplicationName = Fenlalio.CommonLibrary.Common.CommonSettings.ApplicationName, CompanyCode = Fenlalio.CommonLibrary.Common.CommonSettings.SystemCompanyCode, UserCode = Fenlalio.CommonLibrary.Common.CommonSettings.SystemUserCode };
                requestMessage = new BusinessCertificateCreateXMLRequestMessage(info);

                requestMessage.CertificateData = certificateData;
                requestMessage.OCSPRequestData = ocspRequestData;


                responseMessage = client.BusinessCertificateCreateXML(requestMessage);

                return responseMessage.CertificateXML;

            }
        }

        /// <summary>
        /// Sends the certificate bytes alone, with no OCSP data, to PreValidateCertificate and
        /// returns the certificate contract from the response.
        /// </summary>
        public BusinessCertificateReceiverDataContract PreValidateCertificate(byte[] certificateData)
        {
            using (CertificatekbServiceClient client = new CertificatekbServiceClient())
            {
                PreValidateCertificateRequestMessage requestMessage;
                PreValidateCertificateResponseMessage responseMessage;


                RequestMessageInfo info = new RequestMessageInfo { ApplicationName = Fenlalio.CommonLibrary.Common.CommonSettings.ApplicationName, CompanyCode = Fenlalio.CommonLibrary.Common.CommonSettings.SystemCompanyCode, UserCode = Fenlalio.CommonLibrary.Common.CommonSettings.SystemUserCode };
                requestMessage = new PreValidateCertificateRequestMessage(info);

                requestMessage.CertificateData = certificateData;


                responseMessage = client.PreValidateCertificate(requestMessage);

                return responseMessage.Certificate;

            }
        }

        /// <summary>
        /// Requests certificate initialisation data from the knowledge base and returns its Data
        /// text. The request fields are fixed literals, not parameters.
        /// </summary>
        public string GetDrivers()
        {
            string data = "";
            using (CertificatekbServiceClient client = new CertificatekbServiceClient())
            {
                GetCertificateInitDataRequestMessage requestMessage;
                GetCertificateInitDataResponseMessage responseMessage;


                RequestMessageInfo info = new RequestMessageInfo { ApplicationName = Fenlalio.CommonLibrary.Common.CommonSettings.ApplicationName, CompanyCode = Fenlalio.CommonLibrary.Common.CommonSettings.SystemCompanyCode, UserCode = Fenlalio.CommonLibrary.Common.CommonSettings.SystemUserCode };
                requestMessage = new GetCertificateInitDataRequestMessage(info);

                // ChunkSize and SignatureType are sent as the same fixed strings on every call.
                requestMessage.ChunkSize = "12";
                requestMessage.SignatureType = "SignatureType";


                responseMessage = client.GetCertificateInitData(requestMessage);

                // Data from the response replaces the empty initial value. If the call throws, the
                // exception propagates instead of an empty string being returned.
                data = responseMessage.Data;

            }
            return data;

        }
    }
}
