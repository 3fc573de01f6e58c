/*
 * Carries the four fields that ValidateFenlalioReceiverBasicInfo requires to be non-empty; Country
 * is also looked up in the country list.
 */
namespace Fenlalio.Receiver.Entities.Core
{
    public class FenlalioReceiverEnvelope
    {
        public string Country { get; set; }
        public string CompanyCode { get; set; }
        public string Username { get; set; }
        public string ProcedureReference { get; set; }
    }
}
