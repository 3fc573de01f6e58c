/*
 * Tests file storage, timestamping and the host itself through the shared fixture. Every upload
 * follows one order: PrepareToUploadFile takes the MD5 of the whole content and returns an
 * InternalHash, chunks are sent under that hash with their index and valid length, and
 * ConfirmUpload finishes the file so that GetFile can read it by name.
 */
using System;
using System.Linq;
using System.ServiceModel;
using System.Text;
using Xunit;

namespace PortableService.Tests
{
    [Collection("Service")]
    public class FileServiceTests
    {
        private readonly ServiceFixture fixture;

        public FileServiceTests(ServiceFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void HostFromConfigAnswersThroughItsEndpoint()
        {
            Assert.Equal(CommunicationState.Opened, fixture.Host.State);
            // A second factory, built in code with a default BasicHttpBinding, talks to the host's
            // first endpoint. This passes only if that endpoint's binding matches those defaults.
            using (ChannelFactory<IServiceWithoutSTS> factory = new ChannelFactory<IServiceWithoutSTS>(new BasicHttpBinding(), fixture.Host.Description.Endpoints[0].Address))
            {
                Assert.Equal("ab12", factory.CreateChannel().GenerateTimestampFromHash("ab12").Hash);
            }
        }

        [Fact]
        public void TimestampCarriesTheHashOfTheDataAndTheTime()
        {
            RFC3161TSA fromData = fixture.Service.GenerateTimestampFromData("hello");
            RFC3161TSA fromHash = fixture.Service.GenerateTimestampFromHash(fromData.Hash);

            Assert.Equal("2cf24dba5fb0a30e26e83b2ac5b9e29e1b161e5c1fa7425e73043362938b9824", fromData.Hash);
            Assert.Equal(fromData.Hash, fromHash.Hash);
            // ToUniversalTime lets the check hold whether the service returns local or UTC time.
            // The stamp must lie within the last minute.
            Assert.InRange(fromData.Time.ToUniversalTime(), DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow);
            Assert.False(string.IsNullOrEmpty(fromData.Token));
        }

        [Fact]
        public void FileSentInThreeChunksIsStoredWholeAndReadBack()
        {
            byte[] data = Encoding.UTF8.GetBytes("first chunk|second chunk|third chunk");
            string internalHash = fixture.Service.PrepareToUploadFile(ServiceFixture.Md5(data), "chunks.txt").InternalHash;
            // The 36 bytes split into three 12-byte chunks. For i = 2, length is Math.Min(12, 36 -
            // 24) = 12, and bytes 24 to 35 are copied.
            for (int i = 0; i < 3; i++)
            {
                // The buffer is 20 bytes, so 8 zero bytes trail each chunk. The service must
                // honour length, or the stored text and its MD5 would not match.
                byte[] chunk = new byte[20];
                int length = Math.Min(12, data.Length - i * 12);
                Array.Copy(data, i * 12, chunk, 0, length);
                Assert.True(fixture.Service.UploadFileChunk(internalHash, i, chunk, length).Success);
            }

            Assert.True(fixture.Service.ConfirmUpload(internalHash, "chunks.txt").Success);
            Assert.Equal("first chunk|second chunk|third chunk", fixture.Service.GetFile("chunks.txt"));
        }

        [Fact]
        public void UploadWithWrongMd5IsRefusedAndNotStored()
        {
            byte[] data = Encoding.UTF8.GetBytes("content");
            string internalHash = fixture.Service.PrepareToUploadFile(ServiceFixture.Md5(Encoding.UTF8.GetBytes("other")), "wrong.txt").InternalHash;
            // The result of this call is not asserted. The mismatch between the declared MD5 of
            // "other" and the sent content must show up at ConfirmUpload.
            fixture.Service.UploadFileChunk(internalHash, 0, data, data.Length);

            Assert.False(fixture.Service.ConfirmUpload(internalHash, "wrong.txt").Success);
            Assert.Contains("wrong.txt", Assert.ThrowsAny<FaultException>(() => fixture.Service.GetFile("wrong.txt")).Message);
        }

        [Fact]
        public void FileNameThatLeavesTheRepositoryIsRefused()
        {
            fixture.Upload("inside.txt", Encoding.UTF8.GetBytes("inside"));

            // A path that steps into sub and back out still resolves inside the repository, so the
            // file is served.
            Assert.Equal("inside", fixture.Service.GetFile("sub/../inside.txt"));
            // A leading .. leaves the repository, so the request must fault with this message.
            Assert.Contains("outside the repository", Assert.ThrowsAny<FaultException>(() => fixture.Service.GetFile("../PortableService.Tests.dll.config")).Message);
        }
    }
}
