/*
 * Hands out a Stream to hold temporary data.
 */
using System.IO;

namespace Minotor.Boundary.Services;

public interface ITemporaryStreamProvider
{
    Stream GetStream();
}
