namespace Minotor.Boundary.WebAPI.Binders
{
    /// <summary>
    /// Joins the parts' events to their handlers when the application starts.
    /// </summary>
    public class ServiceBinder
    {
    }
}
