namespace Raldatro.Proxy.Server
{
    /// <summary>
    /// Represents the method that will handle the client clean-up procedures.
    /// </summary>
    public delegate void DestroyDelegate(Client client);
}
