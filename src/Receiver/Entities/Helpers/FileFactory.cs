/*
 * Loads reference data from files under the application base directory. Procedure rules come as
 * XML from the folder named by the ProcedureRulesFolder setting, and countries come from
 * Countries.txt, reread on every call.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using Fenlalio.CommonLibrary.Entities.Common;
using Fenlalio.CommonLibrary.Serialization;
using Fenlalio.Receiver.Entities.Documents;

namespace Fenlalio.Receiver.Entities.Helpers
{
    public static class FileFactory
    {
        public static ProcedureRules GetProcedureConfiguration(string reference)
        {
            // For example, reference ABC with the setting Rules gives BaseDirectory\Rules\ABC.xml,
            // and a rooted setting replaces the base directory. A missing setting throws
            // ArgumentNullException, and a missing file throws FileNotFoundException.
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings["ProcedureRulesFolder"], reference + ".xml");
            return (ProcedureRules)DeserializeObjects.GetDeserializeObjectsFromString(new ProcedureRules(), System.IO.File.ReadAllText(path));
        }

        public static IEnumerable<Country> GetCountryList()
        {
            List<Country> countries = new List<Country>();
            // Each line needs a semicolon. "PT;Portugal" gives Code PT and Name Portugal, and text
            // after a second semicolon is dropped. A line without a semicolon, including a blank
            // line, throws IndexOutOfRangeException.
            foreach (string line in System.IO.File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Countries.txt")))
            {
                string[] fields = line.Split(';');
                countries.Add(new Country { Code = fields[0], Name = fields[1] });
            }
            return countries;
        }
    }
}
