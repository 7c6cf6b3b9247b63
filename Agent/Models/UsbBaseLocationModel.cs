/*
 * Location of a USB base, given only by an Identifier string.
 */
namespace Minotor.Boundary.Agent.Models
{
public class UsbBaseLocationModel
{
    public string Identifier;
}
}
