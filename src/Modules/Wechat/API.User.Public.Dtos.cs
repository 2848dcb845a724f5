namespace QuaviNia.XTime.Wechat.API.User.Public.Dtos;

/// <summary>
/// A WeChat sign-in: the application client (whose WeChat app is used), the login code from the
/// client and an optional inviter's code.
/// </summary>
public class GetWeiChatUserRequestDto
{
    public Guid ApplicationClientId { get; set; }
    public string Code { get; set; }
    public string Inviter { get; set; }
}
