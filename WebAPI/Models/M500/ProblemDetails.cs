/*
 * M500 problem description with a type, title, detail and instance. It is a separate type from
 * ASP.NET Core's ProblemDetails, and its Status is a string, not a number.
 */
using System;

namespace Minotor.Boundary.WebAPI.Models.M500
{
    public class ProblemDetails
    {
        public string Type { get; set; }
        public string Title { get; set; }
        public string Status { get; set; }
        public string Detail { get; set; }
        public string Instance { get; set; }
    }
}
