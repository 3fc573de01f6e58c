/*
 * Declares the WCF operations that PortableService exposes. They cover certificate requests,
 * creation, checks and data; company lookup; timestamps; chunked upload and file retrieval;
 * proposal and document submission; procedure checks, rules and roles; and the country and driver
 * lists. Several certificate and company operations take applicationName, user and companyCode,
 * the three fields a RequestMessageInfo holds. An upload takes three calls: PrepareToUploadFile
 * returns an InternalHash, which UploadFileChunk and ConfirmUpload then take back as internalHash.
 */
using System.Collections.Generic;
using System.ServiceModel;
using Fenlalio.CommonLibrary.Common;
using Fenlalio.CommonLibrary.Entities.Common;
using Fenlalio.Receiver.Entities.Core;
using Fenlalio.Receiver.Entities.Documents;
using Fenlalio.Receiver.Services.Contracts.Certificatekb;
using AlneDex.Services.Community.Contracts.Companies;

namespace PortableService
{
    /// <summary>
    /// WCF exposes only members marked OperationContract, and each member here is marked.
    /// </summary>
    [ServiceContract]
    public interface IServiceWithoutSTS
    {
        [OperationContract]
        long CreateCertificateRequest(long userId, long prospectUserId, string destinationDirectory, byte[] certificaterequestData, ApplicationNamesEnum applicationName, string user, string companyCode);

        [OperationContract]
        CompanyDataContract GetCompanyByCode(string vat, ApplicationNamesEnum applicationName, string user, string companyCode);

        [OperationContract]
        RFC3161TSA GenerateTimestampFromData(string data);

        [OperationContract]
        RFC3161TSA GenerateTimestampFromHash(string data);

        [OperationContract]
        PrepareToUploadFileResp PrepareToUploadFile(string md5FileHash, string filename);

        /// <summary>
        /// chunkDataLength says how many leading bytes of chunkData make up the chunk, and
        /// chunkIndex orders the chunks.
        /// </summary>
        [OperationContract]
        UploadFileChunkResp UploadFileChunk(string internalHash, int chunkIndex, byte[] chunkData, int chunkDataLength);

        [OperationContract]
        ConfirmUploadResp ConfirmUpload(string internalHash, string fileName);

        [OperationContract]
        string GetFile(string fileHashName);

        [OperationContract]
        SubmitProcedureResp SubmitProposal(string entityXML, string contractNoticeUID);

        /// <summary>
        /// A void operation is still request-reply because IsOneWay is not set. The caller
        /// therefore waits for completion and receives any fault.
        /// </summary>
        [OperationContract]
        void SubitDocReceiver(string entityXML);

        [OperationContract]
        ResultData ValidateProcedure(string reference, string companyCode, string country, string username);

        [OperationContract]
        string GetProcedureRules(string reference);

        [OperationContract]
        byte[] GetCertificateData(string procedureRequestUID);

        [OperationContract]
        List<DocumentRole> GetProcedureRoles(string reference);

        [OperationContract]
        List<Country> GetCountryList();

        [OperationContract]
        BusinessCertificateReceiverDataContract BusinessCertificateCreate(byte[] certificateData, byte[] ocspRequestData);

        [OperationContract]
        string BusinessCertificateCreateXML(byte[] certificateData, byte[] ocspRequestData);

        [OperationContract]
        BusinessCertificateReceiverDataContract PreValidateCertificate(byte[] certificateData);

        [OperationContract]
        string GetDrivers();
    }
}
