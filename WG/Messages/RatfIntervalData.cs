/*
 * Ratf intervals reported by a device, as lists of DateTime; their shape is not checked here.
 */
using System;
using System.Collections.Generic;
using Minotor.Boundary.Agent.Contracts;

namespace Minotor.Boundary.WG.Messages
{
    public class RatfIntervalData
    {
        public IList<IList<DateTime>>? Intervals { get; set; }
    }
}
