/*
 * Lists the document roles a procedure defines, each with whether it is mandatory, its
 * description, family and envelope name, and whether it must be signed or encrypted. FileFactory
 * reads one per procedure reference from XML. DocumentRole adds nothing to ContractDocumentRole.
 */
using System.Collections.Generic;

namespace Fenlalio.Receiver.Entities.Documents
{
    public class ProcedureRules
    {
        /// <summary>
        /// Stays null when the XML has no Roles element.
        /// </summary>
        public List<ContractDocumentRole> Roles { get; set; }
    }

    public class ContractDocumentRole
    {
        public long Id { get; set; }
        public bool IsMandatory { get; set; }
        public string RoleDescription { get; set; }
        public string RoleFamily { get; set; }
        public string EnvelopeName { get; set; }
        public bool MustSign { get; set; }
        public bool MustEncrypt { get; set; }
    }

    public class DocumentRole : ContractDocumentRole
    {
    }
}
