namespace QuaviNia.XTime.Site.Enum.User;

/// <summary>
/// State of an inviter relationship.
/// </summary>
public enum UserRelationshipStatus
{
    /// <summary>Waiting for confirmation.</summary>
    Pending = 0,

    /// <summary>Confirmed.</summary>
    Confirmed = 1
}
