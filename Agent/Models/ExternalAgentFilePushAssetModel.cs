/*
 * Holds an optional done flag for a pushed asset.
 */
namespace Minotor.Boundary.Agent.Models
{
    public class ExternalAgentFilePushAssetModel
    {
        public bool? Done { get; set; }
        /// <summary>
        /// A null Done counts as not done, so this reads false.
        /// </summary>
        public bool IsDone => Done.GetValueOrDefault();
    }
}
