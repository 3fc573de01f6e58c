/*
 * Checks that submitting a proposal envelope, and submitting a single document, give the expected
 * receipt and stored record. Each test first uploads its input file under a fixed name through the
 * shared fixture. Every test that submits the envelope therefore uploads envelope.xml again.
 */
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace PortableService.Tests
{
    [Collection("Service")]
    public class ProposalTests
    {
        private readonly ServiceFixture fixture;

        public ProposalTests(ServiceFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// Returns the receipt root for the envelope. The upload asserts success, so a refused
        /// re-upload of envelope.xml fails the calling test.
        /// </summary>
        private XElement SubmitEnvelope()
        {
            fixture.Upload("envelope.xml", ServiceFixture.ReadData("Envelope.xml"));
            return XDocument.Parse(fixture.Service.SubmitProposal("envelope.xml", "CN-2026-7").ReceiptXML).Root;
        }

        [Fact]
        public void EnvelopeWithTwoDocumentsGivesReceiptListingBoth()
        {
            XElement receipt = SubmitEnvelope();

            Assert.Equal("FenlalioReceiverReceipt", receipt.Name.LocalName);
            Assert.Equal(new[] { "price.pdf", "technical.pdf" }, receipt.Element("Documents").Elements("DocumentReceiver").Select(document => (string)document.Element("Name")));
            // The element name is matched exactly as the receipt spells it.
            Assert.Equal("2", (string)receipt.Element("NumberOfAttachements"));
            Assert.Equal("PROC-2026-01", (string)receipt.Element("ProcedureReference"));
            Assert.Equal("jsilva", (string)receipt.Element("UserThatExecute"));
            Assert.Equal("New", (string)receipt.Element("SubmissionType"));
            XElement signature = receipt.Element("Documents").Element("DocumentReceiver").Element("Signatures").Element("SignatureReceiver");
            Assert.Equal("Joana Silva", (string)signature.Element("SignedBy"));
            Assert.Equal("CN=Joana Silva", (string)signature.Element("BusinessCertificate").Element("Subject"));
        }

        [Fact]
        public void EncryptedDocumentGoesUnderItsEncryptedFileIdAndUnsignedOneHasNoSignatures()
        {
            // Last picks the technical document, the second in receipt order.
            XElement technical = SubmitEnvelope().Element("Documents").Elements("DocumentReceiver").Last();

            // The document-level FileId, E-12, differs from the FileId of its File, EF-12.
            Assert.Equal("E-12", (string)technical.Element("FileId"));
            Assert.Equal("EF-12", (string)technical.Element("File").Element("FileId"));
            Assert.Empty(technical.Element("Signatures").Elements());
        }

        [Fact]
        public void DocumentIsWrittenToTheRepositoryAndAccepted()
        {
            fixture.Upload("document.xml", ServiceFixture.ReadData("Document.xml"));

            // Nothing is returned here, so the result is checked by reading the stored file back
            // from the repository.
            fixture.Service.SubitDocReceiver("document.xml");

            // The stored name annex.pdf-h41 is fixed by the test, and its XML keeps the record
            // under a Document element below the root.
            XElement document = XDocument.Parse(fixture.Service.GetFile("annex.pdf-h41")).Root.Element("Document");
            Assert.Equal("F-41", (string)document.Element("File").Element("FileId"));
            Assert.Equal("true", (string)document.Element("HasEmbeddedSignature"));
            Assert.Equal("CN=Joana Silva", (string)document.Element("Signatures").Element("Signature").Element("BusinessCertificate").Element("Subject"));
        }
    }
}
