public enum Leaderboards
{
    BestDistance
}
