namespace CaldaVex.CallaTix
{
    /// <summary>
    /// One card of a store's page carousel, as the service sends it.
    /// </summary>
    public class LocationBlock
    {
        public string Title { get; set; }
        public string Body { get; set; }
        public string ImageUrl { get; set; }
    }
}
