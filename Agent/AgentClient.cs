/*
 * Talks to an agent server over HTTP on behalf of one fixed agent identity: it logs in, registers
 * that identity with its capability list, posts status, and drives file pushes, firmware downloads
 * and key lookups. LoginAsync sets the base address and Authorization header on the shared
 * HttpClient, so it has to run before any call that uses a relative path. CreateFeedAsync stores
 * the feed id that SubscribeAsync and PollFeedAsync then put into their requests. Most POST calls
 * go through PostJsonAsync and PostAsync, which send the body as UTF-8 JSON and turn a non-success
 * status into an HttpResponseException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Minotor.Boundary.Agent.Models;
using Minotor.Boundary.Clients;
using Minotor.Boundary.Domain.WG;
using Minotor.Boundary.Serialization;
using Microsoft.Extensions.Logging;

namespace Minotor.Boundary.Agent
{
	public class AgentClient : IAgentClient
	{
		/// <summary>
		/// Copied into _agentId and from there into the registered agent model and into every
		/// request model this client builds.
		/// </summary>
		public const string AgentId = "boundary-service-core";

		private const string FeedPath = "/api/feeds";

		private const string LoginPath = "/api/account/login/grid";
		
		private const string ExternalBasePath = "/api/external";
		private const string RegisterPath = ExternalBasePath + "/register";
		private const string StatusPath = ExternalBasePath + "/status";
		private const string SubscribePath = ExternalBasePath + "/subscribe";
		private const string FilePushBasePath = ExternalBasePath + "/push";
		private const string FilePushCreatePath = FilePushBasePath + "/create";
		private const string FilePushAddAssetPath = FilePushBasePath + "/add-asset";
		private const string FilePushAddTagsPath = FilePushBasePath + "/tags";
		private const string FilePushBookmarksPath = FilePushBasePath + "/bookmarks";
		private const string FilePushCancelPath = FilePushBasePath + "/cancel";
		private const string FilePushCompletePath = FilePushBasePath + "/complete";
		private const string FirmwarePath = ExternalBasePath + "/firmware";
		private const string OfficerPreferencesPath = ExternalBasePath + "/officerpreferences";
		private const string PublicKeyPath = ExternalBasePath + "/ecmsPublicKey";

		private const string ConnectionInfoPath = "/api/connection-info";

		/// <summary>
		/// Used by LoginAsync when the given server URI is null or empty.
		/// </summary>
		private const string DefaultServerUri = "http://localhost:9080";

		private readonly IJsonSerializer _jsonSerializer;
		private readonly ILogger<AgentClient> _logger;
		private readonly HttpClient _httpClient;

		private readonly string _agentId;
		/// <summary>
		/// Built once in the constructor with the fixed capability list below and sent unchanged by
		/// RegisterAsync.
		/// </summary>
		private readonly ExternalAgentModel _agent;
		/// <summary>
		/// Null until CreateFeedAsync succeeds; PollUrl and SubscribeAsync read it without
		/// checking.
		/// </summary>
		private string? _feedId;

		public AgentClient(HttpClient httpClient, IJsonSerializer jsonSerializer, ILogger<AgentClient> logger)
		{
			_jsonSerializer = jsonSerializer;
			_logger = logger;
			_httpClient = httpClient;
            
			_agentId = AgentId;
			_agent = new ExternalAgentModel(_agentId, ExternalAgentType.boundary, GetCapabilities());
		}
        
		private static ExternalAgentCapability[] GetCapabilities()
		{
			return new[]
			{
				ExternalAgentCapability.get_state_capture,
				ExternalAgentCapability.assign,
				ExternalAgentCapability.web_rtc,
				ExternalAgentCapability.ws_stream,
				ExternalAgentCapability.ratf,
				ExternalAgentCapability.rec_ctl,
			};
		}

		public async Task LoginAsync(string serverUri, string authHeader)
		{
			// The base address and Authorization header are set before posting because the login
			// POST and every later relative path depend on them.
			_httpClient.BaseAddress = new Uri(string.IsNullOrEmpty(serverUri) ? DefaultServerUri : serverUri);
			_httpClient.DefaultRequestHeaders.Add("Authorization", authHeader);
            
			// The login POST has no body and passes 80 seconds to SetTimeout; its response is
			// disposed unread, so failure shows only as the exception from PostAsync.
			using var response = await PostAsync(LoginPath, null, TimeSpan.FromSeconds(80));
		}

		public async Task RegisterAsync()
		{
			await PostJsonAsync(RegisterPath, _agent);
		}
        
		public async Task PostStatusAsync(ExternalAgentStatusModel status)
		{
			// The status is serialized once here for the debug log and again inside PostJsonAsync
			// for the request.
			_logger.LogDebug("Posting status: " + _jsonSerializer.Serialize(status));
			await PostJsonAsync(StatusPath, status);
		}

		public async Task CreateFeedAsync()
		{
			// Asks for a feed with a minimum event time of 500 ms. This value is sent as is and is
			// not validated here.
			var request = new CreateFeedRequestModel(500);
			var response = await PostJsonAsync<CreateFeedRequestModel, CreateFeedResponseModel>(FeedPath, request);
			// Kept for the later SubscribeAsync and PollFeedAsync calls; calling this again
			// replaces it.
			_feedId = response.FeedId;
			_logger.LogInformation("Feed ID is " + _feedId);
		}

		/// <summary>
		/// Long-polls the feed from eventId, handing each successful body to
		/// processFeedEventsAsync, whose return value is the next event id to ask for. For example,
		/// starting at 5, a callback returning 9 sends the next request to
		/// /api/feeds/{feedId}/events/9. The loop ends without throwing when the callback returns
		/// null or the status is not a success; the cancellation token reaches only SendAsync.
		/// </summary>
		public async Task PollFeedAsync(int eventId, Func<string, Task<int?>> processFeedEventsAsync, CancellationToken cancellationToken)
		{
			while (true)
			{
				var uri = PollUrl(eventId);
				using var request = new HttpRequestMessage(HttpMethod.Get, uri);
				request.SetTimeout(TimeSpan.FromSeconds(80));
				// Because these using declarations sit inside the loop body, the request and
				// response are disposed at the end of each pass, including when continue starts
				// the next one.
				using var response = await _httpClient.SendAsync(request, cancellationToken);
                
				var content = await response.Content.ReadAsStringAsync();
				if (response.IsSuccessStatusCode)
				{
					var newEventId = await processFeedEventsAsync(content);
					if (newEventId != null)
					{
						eventId = newEventId.Value;
						continue;
					}
				}
                
				_logger.LogInformation("Polling feed stopped");
                break;
			}
		}
        
		private string PollUrl(int eventId)
		{
			return $"{FeedPath}/{_feedId}/events/{eventId}";
		}

		public async Task SubscribeAsync()
		{
			// Has to run after CreateFeedAsync, since _feedId is passed with the null-forgiving
			// operator and is not checked.
			var request = new ExternalAgentSubscriptionModel(_feedId!, _agentId);
			await PostJsonAsync(SubscribePath, request);
		}

		public async Task<ExternalAgentFilePushCreateResponseModel> CreateFilePushAsync(string did, ExternalAgentFileModel file, IDictionary<string, DigestModel> digests, IDictionary<string, string> tags, IList<ExternalAgentFilePushBookmarkModel>? bookmarks = null, IList<ExternalAgentFilePushSnapshotModel>? snapshots = null)
		{
			// The digests, tags, bookmarks and snapshots go into the nested model made by the
			// target-typed new; bookmarks and snapshots are passed on as null when not given.
			var request = new ExternalAgentFilePushCreateRequestModel(
				_agentId,
				did,
				file,
				new(digests,
					tags,
					bookmarks,
					snapshots));
			return await PostJsonAsync<ExternalAgentFilePushCreateRequestModel, ExternalAgentFilePushCreateResponseModel>(FilePushCreatePath, request);
		}

		public async Task<ExternalAgentFilePushAddAssetResponseModel> AddAssetAsync(string did, string fileId, ExternalAgentFileElementModel element, DigestModel digest)
		{
			var request = new ExternalAgentFilePushAddAssetRequestModel(
				_agentId,
				did,
				fileId,
				element,
				digest);
			return await PostJsonAsync<ExternalAgentFilePushAddAssetRequestModel, ExternalAgentFilePushAddAssetResponseModel>(FilePushAddAssetPath, request);
		}

		public async Task AddTagsAsync(string did, string fileId, IDictionary<string, string> tags)
		{
			var request = new ExternalAgentFilePushAddTagsRequestModel(
				_agentId,
				did,
				fileId,
				tags);
			await PostJsonAsync(FilePushAddTagsPath, request);
		}

		public async Task AddBookmarksAsync(string did, string fileId, IList<ExternalAgentFilePushBookmarkModel> bookmarks)
		{
			var request = new ExternalAgentFilePushAddBookmarksRequestModel(
				_agentId,
				did,
				fileId,
				bookmarks);
			await PostJsonAsync(FilePushBookmarksPath, request);
		}

		public Task CancelFilePushAsync(string did, string fileId)
		{
			var request = new ExternalAgentFilePushCancelRequestModel(
				_agentId,
				did,
				fileId);
			// The task from PostJsonAsync is returned without awaiting, so any failure surfaces
			// when the caller awaits it.
			return PostJsonAsync(FilePushCancelPath, request);
		}

		public async Task<ExternalAgentFilePushCompleteResponseModel> CompleteFilePushAsync(string did, string reid)
		{
			var request = new ExternalAgentFilePushCompleteRequestModel(
				_agentId,
				did,
				reid);
			return await PostJsonAsync<ExternalAgentFilePushCompleteRequestModel, ExternalAgentFilePushCompleteResponseModel>(FilePushCompletePath, request);
		}

		/// <summary>
		/// Returns the content stream task together with its length. On success the response is
		/// deliberately not disposed, because the stream must stay readable after this method
		/// returns, so disposing it falls to whoever reads the stream.
		/// </summary>
		public async Task<(Task<Stream>, long)> GetFirmwareAsync(string imageId, string deviceDid, string subImageId = "file")
		{
			// With the default subImageId, imageId "a" gives
			// /api/external/firmware/a/file?deviceId= followed by deviceDid.
			var uri = $"{FirmwarePath}/{imageId}/{subImageId}?deviceId={deviceDid}";
			var request = new HttpRequestMessage(HttpMethod.Get, uri);
			// ResponseHeadersRead lets SendAsync return once the headers arrive, so the body is
			// not buffered first and can be streamed to the caller.
			var response = await _httpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead);
			if (!response.IsSuccessStatusCode)
			{
				response.Dispose();
				throw new HttpResponseException(response.StatusCode, "Unable to download Firmware via Agent");
			}
			// Without Content-Length this fails with LengthRequired instead of returning an
			// unknown length.
			if (!response.Content.Headers.ContentLength.HasValue)
			{
				response.Dispose();
				throw new HttpResponseException(HttpStatusCode.LengthRequired, "Content-Length header is missing");
			}

			return (response.Content.ReadAsStreamAsync(), response.Content.Headers.ContentLength.Value);
		}

		public Task UpdateOfficerPreferences(long officerId, DeviceType deviceType, string deviceSubType, string data)
		{
			// The device type is sent as its enum name through ToString.
			var payload = new ExternalAgentOfficerPreferencesModel(officerId, deviceType.ToString(), deviceSubType, data);
			return PostJsonAsync(OfficerPreferencesPath, payload);
		}

		private async Task PostJsonAsync<TRequest>(string uri, TRequest body)
		{
			var content = new StringContent(_jsonSerializer.Serialize(body), Encoding.UTF8, "application/json");
			// Disposing the response once PostAsync has confirmed success is all that is needed
			// here.
			using var response = await PostAsync(uri, content);
			// there is no body to deserialize, so just ignore the response
		}
        
		private async Task<TResponse> PostJsonAsync<TRequest, TResponse>(string uri, TRequest body)
		{
			var content = new StringContent(_jsonSerializer.Serialize(body), Encoding.UTF8, "application/json");
			using var response = await PostAsync(uri, content);
			var responseContent = await response.Content.ReadAsStringAsync();
			// A response that the serializer turns into null becomes a SerializationException
			// naming the path and the target type.
			return _jsonSerializer.Deserialize<TResponse>(responseContent)
				?? throw new SerializationException($"Failed to parse response from POST {uri} as type {typeof(TResponse)}");
		}

		/// <summary>
		/// Sends one POST with an optional per-request timeout and returns the response undisposed,
		/// so callers own it and wrap it in using. On a non-success status it reads and logs the
		/// error body and throws HttpResponseException with the numeric status and that body.
		/// </summary>
		private async Task<HttpResponseMessage> PostAsync(string uri, HttpContent? content, TimeSpan? customTimeout = null)
		{
			// Disposing the request also disposes its content, so the StringContent built by the
			// callers is released here once the send finishes.
			using var request = new HttpRequestMessage(HttpMethod.Post, uri);
			request.Content = content;
			if (customTimeout != null)
			{
				request.SetTimeout(customTimeout.Value);
			}
            
			var response = await _httpClient.SendAsync(request);
			if (!response.IsSuccessStatusCode)
			{
				var errorContent = await response.Content.ReadAsStringAsync();
				_logger.LogError($"PostAsync failed, status {response.StatusCode}, content: '{errorContent}'");
				throw new HttpResponseException((int)response.StatusCode, errorContent);
			}

			return response;
		}
		
		/// <summary>
		/// Uploads the stream with a PUT to the given URI, passing six hours to SetTimeout, and
		/// throws on a non-success status. The StreamContent is disposed together with the request,
		/// and with it the caller's stream.
		/// </summary>
		public async Task PutStreamAsync(string fileUploadUri, Stream stream)
		{
			using var request = new HttpRequestMessage(HttpMethod.Put, fileUploadUri);
			request.Content = new StreamContent(stream);
			request.SetTimeout(TimeSpan.FromHours(6));
			using var response = await _httpClient.SendAsync(request);
			if (!response.IsSuccessStatusCode)
			{
				throw new HttpResponseException(response.StatusCode, "Failed to upload file via Agent");
			}
		}
		
		public async Task<EcmsPublicKeyModel> GetEcmsPublicKeyAsync()
        {
	        using var request = new HttpRequestMessage(HttpMethod.Get, PublicKeyPath);
	        using var response = await _httpClient.SendAsync(request);
	        // Unlike PostAsync, a failed fetch throws without reading or logging the body.
	        if (!response.IsSuccessStatusCode)
	        {
		        throw new HttpResponseException(response.StatusCode, "Failed to fetch keys via Agent");
	        }
	        var responseContent = await response.Content.ReadAsStringAsync();
	        return _jsonSerializer.Deserialize<EcmsPublicKeyModel>(responseContent)
	               ?? throw new SerializationException($"Failed to parse response from get public key as type {typeof(EcmsPublicKeyModel)}");
        }

        public async Task<byte[]> GetConnectionInfoAsync()
        {
	        using var request = new HttpRequestMessage(HttpMethod.Get, ConnectionInfoPath);
	        using var response = await _httpClient.SendAsync(request);
	        // The status code is not checked here; whatever body comes back is returned as bytes.
	        return await response.Content.ReadAsByteArrayAsync();
        }
    }
}
