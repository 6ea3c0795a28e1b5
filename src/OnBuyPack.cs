/// <summary>
/// Raised through Pack.onBuyPack when an offer ends, by purchase or by running out of time.
/// </summary>
public delegate void OnBuyPack();
