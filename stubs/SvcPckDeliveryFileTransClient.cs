// Stand-in for the remote receiver file service (timestamps, chunked uploads, package and document delivery).
// The remote receiver cannot be had here: this class does its work in-process, on the program's Repository setting.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using Fenlalio.CommonLibrary.Entities;
using Fenlalio.CommonLibrary.Entities.Documents;
using Fenlalio.CommonLibrary.Entities.Vortalreceiver;

namespace PortableService
{
    public class RFC3161TSA
    {
        public string Hash { get; set; }
        public DateTime Time { get; set; }
        public string Token { get; set; }
    }

    public class PrepareToUploadFileResp
    {
        public string InternalHash { get; set; }
    }

    public class UploadFileChunkResp
    {
        public bool Success { get; set; }
        public string Message { get; set; }
    }

    public class ConfirmUploadResp
    {
        public bool Success { get; set; }
        public string Message { get; set; }
    }

    public class SubmitProcedureResp
    {
        public string ReceiptXML { get; set; }
    }

    public class SvcPckDeliveryFileTransClient
    {
        private class Upload
        {
            public string Md5FileHash { get; set; }
            public SortedDictionary<int, byte[]> Chunks { get; set; }
        }

        private static readonly Dictionary<string, Upload> uploads = new Dictionary<string, Upload>();

        private static string Repository
        {
            get { return ConfigurationManager.AppSettings["Repository"]; }
        }

        private static string ToHex(byte[] hash)
        {
            return BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
        }

        private static string Sha256(byte[] data)
        {
            using (SHA256 sha = SHA256.Create())
            {
                return ToHex(sha.ComputeHash(data));
            }
        }

        public void Close()
        {
        }

        public RFC3161TSA GenerateTimestampFromData(string data)
        {
            return GenerateTimestampFromHash(Sha256(Encoding.UTF8.GetBytes(data)));
        }

        public RFC3161TSA GenerateTimestampFromHash(string hash)
        {
            RFC3161TSA timestamp = new RFC3161TSA();
            timestamp.Hash = hash;
            timestamp.Time = DateTime.UtcNow;
            // The token is an unsigned SHA-256 hex digest of the hash and the round-trip time
            // text. An RFC 3161 time-stamp token, by contrast, is a CMS SignedData structure
            // signed by a time-stamping authority.
            timestamp.Token = Sha256(Encoding.UTF8.GetBytes(hash + "|" + timestamp.Time.ToString("o")));
            return timestamp;
        }

        public PrepareToUploadFileResp PrepareToUploadFile(string md5FileHash, string filename)
        {
            PrepareToUploadFileResp resp = new PrepareToUploadFileResp();
            resp.InternalHash = Guid.NewGuid().ToString("N");
            lock (uploads)
            {
                uploads[resp.InternalHash] = new Upload { Md5FileHash = md5FileHash, Chunks = new SortedDictionary<int, byte[]>() };
            }
            return resp;
        }

        public UploadFileChunkResp UploadFileChunk(string internalHash, int chunkIndex, byte[] chunkData, int chunkDataLength)
        {
            UploadFileChunkResp resp = new UploadFileChunkResp();
            lock (uploads)
            {
                Upload upload;
                if (!uploads.TryGetValue(internalHash, out upload))
                {
                    resp.Message = "No upload was prepared under " + internalHash + ".";
                    return resp;
                }
                byte[] chunk = new byte[chunkDataLength];
                Array.Copy(chunkData, chunk, chunkDataLength);
                upload.Chunks[chunkIndex] = chunk;
            }
            resp.Success = true;
            return resp;
        }

        public ConfirmUploadResp ConfirmUpload(string internalHash, string fileName)
        {
            ConfirmUploadResp resp = new ConfirmUploadResp();
            Upload upload;
            lock (uploads)
            {
                if (!uploads.TryGetValue(internalHash, out upload))
                {
                    resp.Message = "No upload was prepared under " + internalHash + ".";
                    return resp;
                }
                uploads.Remove(internalHash);
            }
            byte[] data = upload.Chunks.Values.SelectMany(chunk => chunk).ToArray();
            string md5;
            using (MD5 hash = MD5.Create())
            {
                md5 = ToHex(hash.ComputeHash(data));
            }
            if (!string.Equals(md5, upload.Md5FileHash, StringComparison.OrdinalIgnoreCase))
            {
                resp.Message = "The uploaded file has MD5 " + md5 + ", not " + upload.Md5FileHash + ".";
                return resp;
            }
            Directory.CreateDirectory(Repository);
            System.IO.File.WriteAllBytes(Repository + fileName, data);
            resp.Success = true;
            return resp;
        }

        public SubmitProcedureResp SubmitFenlalioPackage(string packageReference)
        {
            byte[] data = System.IO.File.ReadAllBytes(Repository + packageReference);
            FenlalioPackage package = new FenlalioPackage();
            Read(package, data);

            FenlalioReceipt receipt = new FenlalioReceipt();
            receipt.UniqueIdentifier = Guid.NewGuid().ToString();
            receipt.CompanyThatExecute = package.From.SenderCompanyCode;
            receipt.UserThatExecute = package.From.SenderUserCode;
            receipt.ProviderName = package.From.PartyName;
            receipt.BuyerCompany = package.DeliverTo.PartyName;
            receipt.ProcedureReference = package.DeliverTo.ProcedureDocumentId;
            receipt.ProcedureUniqueIdentifier = package.RequestReference;
            receipt.DocumentReference = package.DocumentReference;
            receipt.DocumentDescription = package.DocumentDescription;
            receipt.LotsRepliedTo = package.LotsRepliedTo;
            receipt.DocumentType = package.ReplyType;
            receipt.SubmissionType = package.SubmissionType;
            receipt.ReceiptEvent = ReceiptEventEnum.Submission;
            receipt.Scope = ReceiptScopeEnum.Procedure;
            receipt.Documents = new EntityList<Document>();
            foreach (Envelope envelope in package.Envelopes)
            {
                foreach (Document document in envelope.Documents)
                {
                    if (document.Signatures == null)
                    {
                        document.Signatures = new EntityList<Signature>();
                    }
                    receipt.Documents.Add(document);
                }
            }
            receipt.NumberOfAttachements = receipt.Documents.Count;
            receipt.IsSigned = receipt.Documents.Any(document => document.IsSigned);

            RFC3161TSA timestamp = GenerateTimestampFromHash(Sha256(data));
            receipt.CreatedDate = timestamp.Time;
            receipt.GeneratedTime = timestamp.Time;
            receipt.HashData = timestamp.Hash;
            receipt.TimeStampToken = timestamp.Token;

            StringBuilder receiptXML = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(receiptXML))
            {
                receipt.SerializeToXml(writer);
            }
            SubmitProcedureResp resp = new SubmitProcedureResp();
            resp.ReceiptXML = receiptXML.ToString();
            return resp;
        }

        public void SubmitDocument(string document)
        {
            Read(new DocumentReceiver(), System.IO.File.ReadAllBytes(Repository + document));
        }

        private static void Read(EntityBase entity, byte[] data)
        {
            using (XmlReader reader = XmlReader.Create(new MemoryStream(data)))
            {
                reader.MoveToContent();
                entity.DeserializeFromXml(reader);
            }
        }
    }
}
