/*
 * Generic record of items keyed by integer, with an optional Id and NextId, all null until set.
 */
using System.Collections.Generic;

namespace Minotor.Boundary.Agent.Models
{
    public record FeedEventSetModel<T>
    {
        public int? Id;

        public IDictionary<int, T> Data;

        public int? NextId;
    }
}
