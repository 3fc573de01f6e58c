// Stand-in for the remote certificate service (Certificatekb): it reads DER certificates with X509Certificate2
// and lists the signing drivers of Drivers.txt.
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Xml.Linq;
using Fenlalio.CommonLibrary.Entities.Certificatekb;
using Fenlalio.CommonLibrary.Serialization;
using Fenlalio.CommonLibrary.SOA;

namespace Fenlalio.Receiver.Services.Contracts.Certificatekb
{
    public class BusinessCertificateReceiverDataContract
    {
        public long Id { get; set; }
        public string Subject { get; set; }
        public string Issuer { get; set; }
        public string CertificateSerialNumber { get; set; }
        public string ThumbPrint { get; set; }
        public DateTime ValidFrom { get; set; }
        public DateTime ValidTo { get; set; }
        public ValidityEnum Validity { get; set; }
        public byte[] BinaryData { get; set; }
    }

    public class BusinessCertificateCreateRequestMessage : RequestMessageBase
    {
        public BusinessCertificateCreateRequestMessage(RequestMessageInfo info)
            : base(info)
        {
        }

        public byte[] CertificateData { get; set; }
        public byte[] OCSPRequestData { get; set; }
    }

    public class BusinessCertificateCreateResponseMessage
    {
        public BusinessCertificateReceiverDataContract Certificate { get; set; }
    }

    public class BusinessCertificateCreateXMLRequestMessage : RequestMessageBase
    {
        public BusinessCertificateCreateXMLRequestMessage(RequestMessageInfo info)
            : base(info)
        {
        }

        public byte[] CertificateData { get; set; }
        public byte[] OCSPRequestData { get; set; }
    }

    public class BusinessCertificateCreateXMLResponseMessage
    {
        public string CertificateXML { get; set; }
    }

    public class PreValidateCertificateRequestMessage : RequestMessageBase
    {
        public PreValidateCertificateRequestMessage(RequestMessageInfo info)
            : base(info)
        {
        }

        public byte[] CertificateData { get; set; }
    }

    public class PreValidateCertificateResponseMessage
    {
        public BusinessCertificateReceiverDataContract Certificate { get; set; }
    }

    public class GetCertificateInitDataRequestMessage : RequestMessageBase
    {
        public GetCertificateInitDataRequestMessage(RequestMessageInfo info)
            : base(info)
        {
        }

        public string ChunkSize { get; set; }
        public string SignatureType { get; set; }
    }

    public class GetCertificateInitDataResponseMessage
    {
        public string Data { get; set; }
    }

    public class CertificatekbServiceClient : IDisposable
    {
        private static long lastId;

        private static BusinessCertificateReceiverDataContract ReadCertificate(byte[] certificateData)
        {
            X509Certificate2 x509 = new X509Certificate2(certificateData);
            BusinessCertificateReceiverDataContract certificate = new BusinessCertificateReceiverDataContract();
            certificate.Subject = x509.Subject;
            certificate.Issuer = x509.Issuer;
            certificate.CertificateSerialNumber = x509.SerialNumber;
            certificate.ThumbPrint = x509.Thumbprint;
            certificate.ValidFrom = x509.NotBefore;
            certificate.ValidTo = x509.NotAfter;
            certificate.BinaryData = x509.RawData;
            if (DateTime.Now < x509.NotBefore)
            {
                certificate.Validity = ValidityEnum.NotYetValid;
            }
            else if (DateTime.Now > x509.NotAfter)
            {
                certificate.Validity = ValidityEnum.Expired;
            }
            else
            {
                certificate.Validity = ValidityEnum.Valid;
            }
            return certificate;
        }

        private static BusinessCertificateReceiverDataContract CreateCertificate(byte[] certificateData)
        {
            BusinessCertificateReceiverDataContract certificate = ReadCertificate(certificateData);
            certificate.Id = Interlocked.Increment(ref lastId);
            return certificate;
        }

        public BusinessCertificateCreateResponseMessage BusinessCertificateCreate(BusinessCertificateCreateRequestMessage request)
        {
            BusinessCertificateCreateResponseMessage response = new BusinessCertificateCreateResponseMessage();
            response.Certificate = CreateCertificate(request.CertificateData);
            return response;
        }

        public BusinessCertificateCreateXMLResponseMessage BusinessCertificateCreateXML(BusinessCertificateCreateXMLRequestMessage request)
        {
            BusinessCertificateCreateXMLResponseMessage response = new BusinessCertificateCreateXMLResponseMessage();
            response.CertificateXML = DeserializeObjects.SerializeObject(CreateCertificate(request.CertificateData));
            return response;
        }

        public PreValidateCertificateResponseMessage PreValidateCertificate(PreValidateCertificateRequestMessage request)
        {
            PreValidateCertificateResponseMessage response = new PreValidateCertificateResponseMessage();
            response.Certificate = ReadCertificate(request.CertificateData);
            return response;
        }

        public GetCertificateInitDataResponseMessage GetCertificateInitData(GetCertificateInitDataRequestMessage request)
        {
            XElement data = new XElement("CertificateInitData", new XAttribute("ChunkSize", request.ChunkSize), new XAttribute("SignatureType", request.SignatureType));
            foreach (string driver in File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Drivers.txt")))
            {
                data.Add(new XElement("Driver", driver));
            }
            GetCertificateInitDataResponseMessage response = new GetCertificateInitDataResponseMessage();
            response.Data = data.ToString();
            return response;
        }

        public void Dispose()
        {
        }
    }
}
