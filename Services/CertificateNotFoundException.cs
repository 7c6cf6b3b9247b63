/*
 * A message-only exception for a certificate that was not found.
 */
using System;

namespace Minotor.Boundary.Services;

public class CertificateNotFoundException : Exception
{
    public CertificateNotFoundException(string message) : base(message)
    {
    }
}
