namespace Minotor.Boundary.WebAPI.Controllers.EMAPI.V1;

using Asp.Versioning;
using Microsoft.AspNetCore.Mvc;
using WG;

/// <summary>
/// Represents an API controller to handle web socket connections
/// </summary>
[ApiVersion("1.0")]
public class WebSocketController: ControllerBase
{
    private readonly IWebSocketHandler _webSocketHandler;
    private readonly Microsoft.Extensions.Logging.ILogger<WebSocketController> _logger;

    /// <summary>
    /// Create a new Instance of <seealso cref="WebSocketController"/>
    /// </summary>
    /// <param name="webSocketHandler">The web socket connection handler</param>
    /// <param name="logger">The logger to use</param>
    public WebSocketController(IWebSocketHandler webSocketHandler, Microsoft.Extensions.Logging.ILogger<WebSocketController> logger)
    {
        _webSocketHandler = webSocketHandler;
        _logger = logger;
    }

    /// <summary>
    /// Handle web socket connection requests
    /// </summary>
    [HttpGet("/checkin")]
    [ApiExplorerSettings(GroupName = "v1")]
    public async Task ConnectAsync()
    {
        if (HttpContext.WebSockets.IsWebSocketRequest)
        {
            _logger.LogInformation("Received WebSocket connection on /checkin path");

            // The socket is disposed when the action returns, so the handler must do all its work
            // inside HandleAsync.
            using var webSocket = await HttpContext.WebSockets.AcceptWebSocketAsync();
            try
            {
                // Any failure in the session is logged and swallowed, because the connection is
                // already upgraded and an error response can no longer be sent.
                await _webSocketHandler.HandleAsync(webSocket);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "WebSocket session failed");
            }
        }
        else
        {
            _logger.LogError("Received non-WebSocket connection on /checkin path");
            // Plain HTTP requests on this path get 400 with no body.
            HttpContext.Response.StatusCode = StatusCodes.Status400BadRequest;
        }
    }
}
