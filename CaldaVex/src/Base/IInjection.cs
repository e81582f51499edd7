namespace CaldaVex.Base
{
    /// <summary>
    /// Marks a service that Injection.Resolve can hand out.
    /// </summary>
    public interface IInjection
    {
    }

    /// <summary>
    /// A service that the platform head (the device) supplies.
    /// </summary>
    public interface IInjectionDevice : IInjection
    {
    }

    /// <summary>
    /// A service that the shared code supplies for itself.
    /// </summary>
    public interface IInjectionWeb : IInjection
    {
    }
}
