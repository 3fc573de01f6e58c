// Stand-in for the remote community companies service: it finds companies in Companies.txt (id;code;name;country).
using System;
using System.IO;
using Fenlalio.CommonLibrary.SOA;

namespace AlneDex.Services.Community.Contracts.Companies
{
    public class CompanyDataContract
    {
        public long Id { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string Country { get; set; }
    }

    public class GetCompanyByCodeRequestMessage : RequestMessageBase
    {
        public GetCompanyByCodeRequestMessage(RequestMessageInfo info)
            : base(info)
        {
        }

        public string Code { get; set; }
    }

    public class GetCompanyByCodeResponseMessage
    {
        public CompanyDataContract QueryResult { get; set; }
    }

    public class CompaniesServiceClient : IDisposable
    {
        public GetCompanyByCodeResponseMessage GetCompanyByCode(GetCompanyByCodeRequestMessage request)
        {
            GetCompanyByCodeResponseMessage response = new GetCompanyByCodeResponseMessage();
            foreach (string line in File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Companies.txt")))
            {
                string[] fields = line.Split(';');
                if (fields[1] == request.Code)
                {
                    response.QueryResult = new CompanyDataContract { Id = long.Parse(fields[0]), Code = fields[1], Name = fields[2], Country = fields[3] };
                }
            }
            return response;
        }

        public void Dispose()
        {
        }
    }
}
