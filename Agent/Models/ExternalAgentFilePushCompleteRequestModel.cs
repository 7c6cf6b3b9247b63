/*
 * Request naming a push to complete, plus its reply with a nullable completion flag.
 */
namespace Minotor.Boundary.Agent.Models;

public record ExternalAgentFilePushCompleteRequestModel(string AgentId, string Did, string FileId);


public record ExternalAgentFilePushCompleteResponseModel(bool? Completed);
