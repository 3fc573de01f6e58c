/*
 * Pairs one Document with the country, user code, username and company code it is received for.
 * SubmitDocument in the receiver file client loads one from XML.
 */
using Fenlalio.CommonLibrary.Entities.Documents;

namespace Fenlalio.CommonLibrary.Entities.Vortalreceiver
{
    public class DocumentReceiver : EntityBase
    {
        public string Country { get; set; }
        public string UserCode { get; set; }
        public string Username { get; set; }
        public string CompanyCode { get; set; }
        public Document Document { get; set; }
    }
}
