/*
 * A validation result as a flag plus a list of error texts. Errors starts null, not empty.
 */
using System.Collections.Generic;

namespace Fenlalio.Receiver.Entities.Core
{
    public class ResultData
    {
        public bool IsValid { get; set; }
        public List<string> Errors { get; set; }
    }
}
