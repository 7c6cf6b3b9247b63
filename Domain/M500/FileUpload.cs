/*
 * Id, Did and source file name are fixed at construction; target file name and Uri are assigned
 * afterward.
 */
namespace Minotor.Boundary.Domain.M500;

public class FileUpload
{
    public FileUpload(Guid id, string did, string sourceFileName)
    {
        Id = id;
        Did = did;
        SourceFileName = sourceFileName;
    }

    public Guid Id {get;}
    public string Did {get;}
    public string SourceFileName {get;}

    public string TargetFileName {get;set;}
    public string Uri {get;set;}
}
