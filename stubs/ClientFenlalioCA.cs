// Stand-in for the remote certificate authority client: it hands back the files kept for a request UID
// under the folder that the CertificatesFolder setting names (<folder>/<uid>/<document type>*).
using System;
using System.Configuration;
using System.IO;
using System.Linq;

namespace AlneDex.FenlalioCA.Client
{
    public enum DocumentTypeDataContract
    {
        CertificateRequest,
        CertificateData
    }

    public class ClientFenlalioCA : IDisposable
    {
        public byte[][] GetCertificateData(string uid, DocumentTypeDataContract documentType, out string errorMessage)
        {
            errorMessage = null;
            if (string.IsNullOrEmpty(uid))
            {
                errorMessage = "The request UID is empty.";
                return null;
            }
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings["CertificatesFolder"], uid);
            if (!Directory.Exists(folder))
            {
                return new byte[0][];
            }
            return Directory.GetFiles(folder, documentType + "*").OrderBy(file => file).Select(file => File.ReadAllBytes(file)).ToArray();
        }

        public void Dispose()
        {
        }
    }
}
