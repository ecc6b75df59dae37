/// <summary>
/// Whether notification permission was granted, denied or not yet decided.
/// </summary>
public enum OSNotificationPermission
{
    NotDetermined,
    Authorized,
    Denied
}
