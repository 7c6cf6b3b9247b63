/*
 * Record naming the agent, Did and file of a push to cancel.
 */
namespace Minotor.Boundary.Agent.Models;

public record ExternalAgentFilePushCancelRequestModel(string AgentId, string Did, string FileId);
