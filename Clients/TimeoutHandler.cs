using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Minotor.Boundary.Clients
{
    /// <summary>
    /// Cancels a send after the request's own timeout (SetTimeout), or DefaultTimeout when it has
    /// none, and throws TimeoutException. The HttpClient's Timeout must be infinite, or it cuts
    /// longer requests first.
    /// </summary>
    public class TimeoutHandler : DelegatingHandler
    {
        public TimeSpan DefaultTimeout { get; set; } = TimeSpan.FromSeconds(100);

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var timeout = request.GetTimeout() ?? DefaultTimeout;
            using var timeoutCancel = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            if (timeout != Timeout.InfiniteTimeSpan)
            {
                timeoutCancel.CancelAfter(timeout);
            }

            try
            {
                return await base.SendAsync(request, timeoutCancel.Token);
            }
            catch (OperationCanceledException e) when (!cancellationToken.IsCancellationRequested)
            {
                throw new TimeoutException($"{request.Method} {request.RequestUri} timed out after {timeout}", e);
            }
        }
    }
}
