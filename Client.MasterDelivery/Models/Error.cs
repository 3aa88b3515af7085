/*
 * Shapes for an error payload. The Error members keep the lower-case JSON names loc, msg and type
 * as they are.
 */
using System.Collections.Generic;

namespace Client.MasterDelivery.Models
{
    public class Error
    {
        public ICollection<string> loc { get; set; }

        public string msg { get; set; }

        public string type { get; set; }
    }

    public class ErrorResponse
    {
        public ICollection<object> Errors { get; set; }
    }
}
