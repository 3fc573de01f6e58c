/*
 * Request messages derive from RequestMessageBase, whose constructor stores a RequestMessageInfo
 * naming the calling application, user code and company code. A null info is stored as given.
 */
using Fenlalio.CommonLibrary.Common;

namespace Fenlalio.CommonLibrary.SOA
{
    public class RequestMessageInfo
    {
        public ApplicationNamesEnum ApplicationName { get; set; }
        public string UserCode { get; set; }
        public string CompanyCode { get; set; }
    }

    public abstract class RequestMessageBase
    {
        protected RequestMessageBase(RequestMessageInfo info)
        {
            Info = info;
        }

        public RequestMessageInfo Info { get; set; }
    }
}
