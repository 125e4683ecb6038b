/*
 * Whether the highest or the lowest value of a parameter counts as its best.
 */
namespace HyperCasual.User
{
    public enum BestIs
    {
        Highest,
        Lowest
    }
}
