/*
 * Records pairing a public key string with metadata: date, optional version, integer hash list and
 * optional force flag.
 */
using System;
using System.Collections.Generic;

namespace Minotor.Boundary.Agent.Models
{
    public record EcmsPublicKeyModel(string PublicKey, EcmsPublicKeyMetadataModel Metadata);

    public record EcmsPublicKeyMetadataModel(DateTime Date, int? Version, IList<int> Hash, bool? Force);
}
