/// <summary>
/// Enum of app store platforms the game can name.
/// </summary>
public enum Store
{
    GooglePlay,
    AppleAppStore,
    WinRT,
    AmazonApps,
    TizenStore,
    SamsungApps,
    FacebookStore,
    XiaomiMiPay,
    MoolahAppStore
}
