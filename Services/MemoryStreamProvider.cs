/*
 * Hands out a new, empty MemoryStream on every call.
 */
using System.IO;

namespace Minotor.Boundary.Services;

public class MemoryStreamProvider : ITemporaryStreamProvider
{
    public Stream GetStream() => new MemoryStream();
}
