/*
 * Checks a receiver envelope's basic fields and returns the error texts found; an empty list means
 * the envelope passed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fenlalio.Receiver.Entities.Core;

namespace Fenlalio.Receiver.Entities.Helpers
{
    public static class EntitiesHelper
    {
        /// <summary>
        /// A null envelope throws NullReferenceException at the first field read.
        /// </summary>
        public static List<string> ValidateFenlalioReceiverBasicInfo(FenlalioReceiverEnvelope envelope)
        {
            List<string> errors = new List<string>();
            // Each check adds its own message and the remaining checks still run, so all problems
            // come back at once. For example, an empty CompanyCode and an empty Country give two
            // messages.
            AddIfEmpty(errors, "ProcedureReference", envelope.ProcedureReference);
            AddIfEmpty(errors, "CompanyCode", envelope.CompanyCode);
            AddIfEmpty(errors, "Username", envelope.Username);
            AddIfEmpty(errors, "Country", envelope.Country);
            // Runs only for a non-empty Country, so an empty one is reported only once. Codes
            // match ignoring case, so "pt" matches "PT", and Countries.txt is reread on every
            // call.
            if (!string.IsNullOrEmpty(envelope.Country) && !FileFactory.GetCountryList().Any(c => string.Equals(c.Code, envelope.Country, StringComparison.OrdinalIgnoreCase)))
            {
                errors.Add("The country " + envelope.Country + " is not in the country list.");
            }
            return errors;
        }

        private static void AddIfEmpty(List<string> errors, string field, string value)
        {
            // A whitespace-only value counts as filled.
            if (string.IsNullOrEmpty(value))
            {
                errors.Add("The field " + field + " is empty.");
            }
        }
    }
}
