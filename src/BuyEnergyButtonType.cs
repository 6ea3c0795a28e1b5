/// <summary>
/// Energy purchase button kinds: coins, souls and video.
/// </summary>
public enum BuyEnergyButtonType
{
    coins,
    souls,
    video
}
