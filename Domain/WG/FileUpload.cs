/*
 * Tracks one file upload. The id, Did and source file name are fixed, while the target name and
 * Uri stay null until set.
 */
namespace Minotor.Boundary.Domain.WG
{
    public class FileUpload
    {
        public FileUpload(Guid id, string did, string sourceFileName)
        {
            Id = id;
            Did = did;
            SourceFileName = sourceFileName;
        }

        public Guid Id { get; }
        public string Did { get; }
        public string SourceFileName { get; }
        public string? TargetFileName { get; set; }
        public string? Uri { get; set; }
    }
}
