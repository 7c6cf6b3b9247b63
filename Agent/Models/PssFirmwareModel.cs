/*
 * Record with one public field holding the firmware's SvnUrlTail.
 */
namespace Minotor.Boundary.Agent.Models
{
public record PssFirmwareModel() 
{
    public string SvnUrlTail;
}
}
