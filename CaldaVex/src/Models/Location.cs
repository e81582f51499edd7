/*
 * Holds only a name, and is referenced by Raffle, RaffleEntry and ParLevelDefinition.
 */
namespace CaldaVex.Models
{
    public class Location
    {
        public string Name { get; set; }
    }
}
