/*
 * Runs an async action again while a predicate accepts its exception.
 */
using System;
using System.Threading.Tasks;

namespace Minotor.Boundary.Clients
{
    public interface IRetryProcessor
    {
        Task RetryAsync(Func<Task> action, Func<Exception, bool> shouldRetry);
    }
}
