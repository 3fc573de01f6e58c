/*
 * Owns one service host and one client channel, shared by every test class in the Service
 * collection. The constructor opens the host from config before it creates the channel to the
 * configured endpoint. Dispose closes the factory before the host.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.ServiceModel;
using Xunit;

namespace PortableService.Tests
{
    public class ServiceFixture : IDisposable
    {
        private readonly ChannelFactory<IServiceWithoutSTS> factory;

        public ServiceFixture()
        {
            Host = new ServiceHost(typeof(ServiceWithoutSTS));
            Host.Open();
            factory = new ChannelFactory<IServiceWithoutSTS>("PortableService");
            Service = factory.CreateChannel();
        }

        public ServiceHost Host { get; private set; }
        public IServiceWithoutSTS Service { get; private set; }

        public static byte[] ReadData(string name)
        {
            return File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", name));
        }

        public static string Md5(byte[] data)
        {
            using (MD5 md5 = MD5.Create())
            {
                // BitConverter gives uppercase byte pairs joined by dashes. Removing the dashes
                // yields 32 uppercase hex digits.
                return BitConverter.ToString(md5.ComputeHash(data)).Replace("-", "");
            }
        }

        /// <summary>
        /// Sends the whole content as chunk 0 and asserts the confirm, so a refused upload fails
        /// the test that called it.
        /// </summary>
        public void Upload(string fileName, byte[] data)
        {
            string internalHash = Service.PrepareToUploadFile(Md5(data), fileName).InternalHash;
            Service.UploadFileChunk(internalHash, 0, data, data.Length);
            Assert.True(Service.ConfirmUpload(internalHash, fileName).Success);
        }

        public void Dispose()
        {
            factory.Close();
            Host.Close();
        }
    }

    [CollectionDefinition("Service")]
    public class ServiceCollection : ICollectionFixture<ServiceFixture>
    {
    }
}
