namespace QuaviNia.XTime.Site.Enum.MysteryCode;

/// <summary>
/// What a mystery (invite) code is for.
/// </summary>
public enum MysteryCodeType
{
    /// <summary>A user's own invite code.</summary>
    NormalUser = 0,

    /// <summary>An invite into a store (config key StoreId).</summary>
    StoreCode = 1
}
