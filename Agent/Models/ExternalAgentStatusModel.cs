/*
 * Record whose public fields replace the positional properties, so the agent id and sequence
 * numbers stay mutable after construction.
 */
using System.Collections.Generic;
using Minotor.Boundary.Agent.Contracts;

namespace Minotor.Boundary.Agent.Models
{
    public record ExternalAgentStatusModel(string AgentId, int SequenceNumber, int? LastSequenceNumber)
    {
        public string AgentId = AgentId;
        public int SequenceNumber = SequenceNumber;
        public int? LastSequenceNumber = LastSequenceNumber;
        /// <summary>
        /// Both lists start empty rather than null, and record equality compares them by reference,
        /// not by contents.
        /// </summary>
        public List<ExternalAgentDeviceModel> DeviceStatuses = new List<ExternalAgentDeviceModel>();
        public List<ExternalAgentCommandResponseModel> CommandResponses = new List<ExternalAgentCommandResponseModel>();
    }
}
