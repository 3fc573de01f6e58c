// Stand-in for the remote community users service: it keeps certificate requests and memberships in-process.
using System;
using System.Collections.Generic;
using Fenlalio.CommonLibrary.Exceptions;
using Fenlalio.CommonLibrary.Helpers;
using Fenlalio.CommonLibrary.Services.Contracts.Common;
using Fenlalio.CommonLibrary.SOA;

namespace AlneDex.Services.Community.Contracts.Users
{
    public enum CertificateRequestStateDataContract
    {
        Pending,
        Issued
    }

    public enum MembershipStateDataContract
    {
        Pending,
        Approved
    }

    public class CertificateRequestCreateDataContract
    {
        public long Id { get; set; }
        public long UserId { get; set; }
        public byte[] BinaryData { get; set; }
        public string DestinationDirectory { get; set; }
        public CertificateRequestStateDataContract CertificateRequestState { get; set; }
    }

    public class MembershipCreateDataContract
    {
        public long CompanyId { get; set; }
        public long UserId { get; set; }
        public MembershipStateDataContract State { get; set; }
    }

    public class CUDCertificateRequestRequestMessage : RequestMessageBase
    {
        public CUDCertificateRequestRequestMessage(RequestMessageInfo info)
            : base(info)
        {
        }

        public CustomListDataContract<CertificateRequestCreateDataContract> EntitiesToCreate { get; set; }
    }

    public class CUDCertificateRequestResponseMessage
    {
        public CustomListDataContract<CertificateRequestCreateDataContract> CreatedEntities { get; set; }
    }

    public class CUDMembershipRequestMessage : RequestMessageBase
    {
        public CUDMembershipRequestMessage(RequestMessageInfo info)
            : base(info)
        {
        }

        public CustomListDataContract<MembershipCreateDataContract> EntitiesToCreate { get; set; }
    }

    public class UsersServiceClient : IDisposable
    {
        private static readonly List<CertificateRequestCreateDataContract> certificateRequests = new List<CertificateRequestCreateDataContract>();
        private static readonly List<MembershipCreateDataContract> memberships = new List<MembershipCreateDataContract>();

        public CUDCertificateRequestResponseMessage CUDCertificateRequest(CUDCertificateRequestRequestMessage request)
        {
            CUDCertificateRequestResponseMessage response = new CUDCertificateRequestResponseMessage();
            response.CreatedEntities = new CustomListDataContract<CertificateRequestCreateDataContract>();
            lock (certificateRequests)
            {
                foreach (CertificateRequestCreateDataContract certificateRequest in request.EntitiesToCreate.Items)
                {
                    if (certificateRequest.BinaryData.IsNullOrEmpty())
                    {
                        throw new FenlalioBaseException("A certificate request needs its data.", "", null);
                    }
                    certificateRequests.Add(certificateRequest);
                    certificateRequest.Id = certificateRequests.Count;
                    response.CreatedEntities.Add(certificateRequest);
                }
            }
            return response;
        }

        public void CUDMembership(CUDMembershipRequestMessage request)
        {
            lock (memberships)
            {
                memberships.AddRange(request.EntitiesToCreate.Items);
            }
        }

        public void Dispose()
        {
        }
    }
}
