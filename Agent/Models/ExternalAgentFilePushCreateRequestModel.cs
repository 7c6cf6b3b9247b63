/*
 * Positional record that bundles an agent id, Did, file details and push metadata into one value.
 */
namespace Minotor.Boundary.Agent.Models;

public record ExternalAgentFilePushCreateRequestModel(string AgentId, string Did, ExternalAgentFileModel File, ExternalAgentFilePushMetadataModel Metadata);
