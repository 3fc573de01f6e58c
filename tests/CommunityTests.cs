/*
 * Checks the service's certificate-request, company, certificate and driver calls through the
 * shared fixture's channel, asserting on returned objects, bytes or parsed XML. All tests use one
 * host, so certificate requests created here stay in the service for later tests in the
 * collection. The certificate checks compare results with one certificate file from the Data
 * folder and its expected thumbprint.
 */
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Xml.Linq;
using AlneDex.Services.Community.Contracts.Companies;
using Fenlalio.CommonLibrary.Common;
using Fenlalio.CommonLibrary.Entities.Certificatekb;
using Fenlalio.Receiver.Services.Contracts.Certificatekb;
using Xunit;

namespace PortableService.Tests
{
    [Collection("Service")]
    public class CommunityTests
    {
        /// <summary>
        /// Expected thumbprint of the certificate file that Certificate reads. The created result,
        /// the pre-validated result and the XML result must all carry it.
        /// </summary>
        private const string Thumbprint = "88FB0404E5E8D2A5DCB0683E2D4164485AB16227";
        private readonly ServiceFixture fixture;

        public CommunityTests(ServiceFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// Reads the file anew on each access. Assert.Equal on two byte arrays compares their
        /// contents, so the service must return the same bytes, not the same array.
        /// </summary>
        private static byte[] Certificate
        {
            get { return ServiceFixture.ReadData("Certificates/REQ-2026-0042/CertificateData.cer"); }
        }

        [Fact]
        public void CertificateRequestsGetTheirOwnIdsAndOneWithoutDataGetsZero()
        {
            // Only the ids are checked: each call must return a positive id, and the two ids must
            // differ.
            long first = fixture.Service.CreateCertificateRequest(5, 0, "requests", new byte[] { 1, 2 }, ApplicationNamesEnum.PortableService, "jsilva", "PT500100144");
            long second = fixture.Service.CreateCertificateRequest(0, 6, "requests", new byte[] { 3 }, ApplicationNamesEnum.PortableService, "jsilva", "PT500100144");

            Assert.True(first > 0);
            Assert.NotEqual(first, second);
            Assert.True(second > 0);
            // Null data must come back as id 0 rather than as a fault.
            Assert.Equal(0, fixture.Service.CreateCertificateRequest(5, 0, "requests", null, ApplicationNamesEnum.PortableService, "jsilva", "PT500100144"));
        }

        [Fact]
        public void CompanyIsFoundByItsCodeAndAnUnknownCodeGivesNull()
        {
            CompanyDataContract company = fixture.Service.GetCompanyByCode("PT501200357", ApplicationNamesEnum.PortableService, "jsilva", "PT500100144");

            Assert.Equal("Serviços Digitais Atlântico, S.A.", company.Name);
            // An unknown code must give null, not a fault.
            Assert.Null(fixture.Service.GetCompanyByCode("PT999999990", ApplicationNamesEnum.PortableService, "jsilva", "PT500100144"));
        }

        [Fact]
        public void CertificateDataComesFromTheCaForItsUid()
        {
            Assert.Equal(Certificate, fixture.Service.GetCertificateData("REQ-2026-0042"));
            Assert.Null(fixture.Service.GetCertificateData("REQ-0000-0000"));
            // ThrowsAny also accepts types derived from FaultException, so a typed fault passes as
            // long as its message contains this text.
            Assert.Contains("UID is empty", Assert.ThrowsAny<FaultException>(() => fixture.Service.GetCertificateData("")).Message);
        }

        [Fact]
        public void CertificateChecksReadTheCertificatesOwnFields()
        {
            BusinessCertificateReceiverDataContract created = fixture.Service.BusinessCertificateCreate(Certificate, null);
            BusinessCertificateReceiverDataContract checkedCertificate = fixture.Service.PreValidateCertificate(Certificate);
            XElement xml = XDocument.Parse(fixture.Service.BusinessCertificateCreateXML(Certificate, null)).Root;

            Assert.Contains("CN=Joana Silva", created.Subject);
            Assert.Equal("29A7602A8F752777219B7747184E87B1AA33ADB1", created.CertificateSerialNumber);
            Assert.Equal(Thumbprint, created.ThumbPrint);
            Assert.Equal(ValidityEnum.Valid, created.Validity);
            Assert.Equal(2036, created.ValidTo.Year);
            Assert.True(created.Id > 0);
            Assert.Equal(Thumbprint, checkedCertificate.ThumbPrint);
            Assert.Equal(Certificate, checkedCertificate.BinaryData);
            Assert.Equal(Thumbprint, (string)xml.Element("ThumbPrint"));
            // Bytes that are not a certificate must end in a fault.
            Assert.ThrowsAny<FaultException>(() => fixture.Service.PreValidateCertificate(Encoding.UTF8.GetBytes("no certificate")));
        }

        [Fact]
        public void DriversComeFromTheDriverList()
        {
            XElement data = XDocument.Parse(fixture.Service.GetDrivers()).Root;

            // ChunkSize is read as an attribute of the root and the Driver elements as its direct
            // children, so the test checks the shape of the XML as well as its values.
            Assert.Equal("12", (string)data.Attribute("ChunkSize"));
            Assert.Equal(3, data.Elements("Driver").Count());
        }
    }
}
