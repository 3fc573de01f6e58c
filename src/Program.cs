/*
 * Hosts ServiceWithoutSTS under WCF until Enter is read from the console. Open starts listening,
 * and each endpoint address in the host description is printed. Leaving the using block disposes
 * the host, which closes it.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Description;

namespace PortableService
{
    public class Program
    {
        public static void Main(string[] args)
        {
            using (ServiceHost host = new ServiceHost(typeof(ServiceWithoutSTS)))
            {
                host.Open();
                foreach (ServiceEndpoint endpoint in host.Description.Endpoints)
                {
                    Console.WriteLine("PortableService listens on " + endpoint.Address);
                }
                Console.WriteLine("Press Enter to stop.");
                Console.ReadLine();
            }
        }
    }
}
