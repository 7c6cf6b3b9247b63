using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.CompilerServices;

namespace Minotor.Boundary.Data.Models;

/// <summary>
/// Record corresponding to a row in the Officer Preferences Table.
/// </summary>
public record OfficerPreferencesRecord
{
    /// <summary>
    /// Construct an instance.
    /// </summary>
    public OfficerPreferencesRecord(long UserId, long Version)
    {
        // Only the key and version are set here. Data and User stay null until they are assigned.
        this.UserId = UserId;
        this.Version = Version;
    }

    /// <summary>
    /// Equality contract virtual accessor.
    /// </summary>
    protected virtual Type EqualityContract => typeof(OfficerPreferencesRecord);

    /// <summary>
    /// PSS user id.
    /// </summary>
    [Column("pss_user_id")]
    public long UserId { get; init; }

    /// <summary>
    /// Version takes part in equality, hashing and Deconstruct, so two copies of a row that differ
    /// only in version compare unequal.
    /// </summary>
    [Column("version")]
    public long Version { get; init; }

    /// <summary>
    /// PSS user preferences data.
    /// </summary>
    [Column("data")]
    public string?  Data { get; set; }

    /// <summary>
    /// User.
    /// </summary>
    public UserOrGroupRecord? User { get; set; }

    /// <summary>
    /// Textual representation of the record and its members.
    /// </summary>
    public override string ToString()
    {
        var builder = new System.Text.StringBuilder();
        builder.Append("OfficerPreferencesRecord");
        builder.Append(" { ");
        if (PrintMembers(builder))
        {
            builder.Append(' ');
        }

        builder.Append('}');
        return builder.ToString();
    }

    /// <summary>
    /// Records out of the box provide an override similar to the
    /// <see cref="ToString"/> override, allowing the user to override it and
    /// still obtain the automatically generated member serialization list.
    /// </summary>
    protected virtual bool PrintMembers(System.Text.StringBuilder builder)
    {
        // This throws InsufficientExecutionStackException instead of overflowing the stack when
        // printing nests deeply, for example through the User record's own text.
        RuntimeHelpers.EnsureSufficientExecutionStack();
        builder.Append("UserId = ");
        builder.Append(this.UserId.ToString());
        builder.Append(", Version = ");
        builder.Append(this.Version.ToString());
        builder.Append(", Data = ");
        // A null Data appends nothing, so "Data = " is followed directly by the next separator.
        builder.Append(this.Data);
        builder.Append(", User = ");
        builder.Append(this.User);
        return true;
    }

    /// <summary>
    /// Member-wise hash code with respect to the components of the
    /// EqualityContract.
    /// </summary>
    public override int GetHashCode()
        => (((EqualityComparer<Type>.Default.GetHashCode(EqualityContract)
            * -1521134295 + EqualityComparer<long>.Default.GetHashCode(this.UserId))
            * -1521134295 + EqualityComparer<long>.Default.GetHashCode(this.Version))
            * -1521134295 + EqualityComparer<string?>.Default.GetHashCode(this.Data))
            * -1521134295 + EqualityComparer<UserOrGroupRecord?>.Default.GetHashCode(this.User);

    /// <summary>
    /// Member-wise equality check with respect to the components of the
    /// EqualityContract.
    /// </summary>
    public virtual bool Equals(OfficerPreferencesRecord? other)
        => ReferenceEquals(this, other)
            || (other is not null
            && this.EqualityContract == other.EqualityContract
            && System.Collections.Generic.EqualityComparer<long>.Default.Equals(this.UserId, other.UserId)
            && System.Collections.Generic.EqualityComparer<long>.Default.Equals(this.Version, other.Version)
            && System.Collections.Generic.EqualityComparer<string?>.Default.Equals(this.Data, other.Data)
            && System.Collections.Generic.EqualityComparer<UserOrGroupRecord?>.Default.Equals(this.User, other.User));

    /// <summary>
    /// Clone protected copy constructor.
    /// </summary>
    protected OfficerPreferencesRecord(OfficerPreferencesRecord original)
    {
        // Used by with-expressions. User is copied by reference, so both records share the same
        // related instance.
        this.UserId = original.UserId;
        this.Version = original.Version;
        this.Data = original.Data;
        this.User = original.User;
    }

    /// <summary>
    /// Deconstruct into user id and version.
    /// </summary>
    public void Deconstruct(out long UserId, out long Version)
    {
        // Only the constructor parameters are deconstructed. Data and User are not returned.
        UserId = this.UserId;
        Version = this.Version;
    }
}
