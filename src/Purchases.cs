public enum Purchases
{
    RemoveAds
}
