namespace Minotor.Boundary.Services;

/// <summary>
/// Draws the next PAR identity token and the next record id from the database sequences.
/// </summary>
public interface IIdentityTokenGenerator
{
    int GenerateNextIdentityToken();

    long GenerateNextId();
}
