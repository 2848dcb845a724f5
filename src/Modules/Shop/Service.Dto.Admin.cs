namespace QuaviNia.XTime.Shop.Service.Dto.Admin;

/// <summary>A BaoFu account application: the account (OrgNo, TerminalNo), the applicant and where the result goes.</summary>
public class BfAccountCreateRequestDto
{
    public string OrgNo { get; set; }
    public string TerminalNo { get; set; }
    public string LoginNo { get; set; }
    public string Email { get; set; }
    public string ContactMobile { get; set; }
    public string MerchantName { get; set; }
    public string CorporateName { get; set; }
    public string CorporateIdCard { get; set; }
    public string RegNo { get; set; }
    /// <summary>Where the provider posts the account-opening result.</summary>
    public string NotifyUrl { get; set; }
}

/// <summary>An accepted application: its BfMerchantRegister id.</summary>
public class BfAccountCreateResponseDto
{
    public Guid RegisterId { get; set; }
}

/// <summary>Changed applicant details of an application (empty fields stay as they are).</summary>
public class BfAccountModifyRequestDto
{
    public Guid RegisterId { get; set; }
    public string Email { get; set; }
    public string ContactMobile { get; set; }
    public string MerchantName { get; set; }
    public string CorporateName { get; set; }
    public string CorporateIdCard { get; set; }
    public string RegNo { get; set; }
}

/// <summary>Whether the provider took the changed application.</summary>
public class AccountModifyResponseDto
{
    public bool Result { get; set; }
}

/// <summary>Where an application stands.</summary>
public class CreateAccountQueryResponseDto
{
    public Guid RegisterId { get; set; }
    public string LoginNo { get; set; }
    public string MerchantName { get; set; }
    public string ApplyNo { get; set; }
    public string ContractNo { get; set; }
    public bool IsOpenAccount { get; set; }
    public bool IsUpload { get; set; }
    public bool AuthResult { get; set; }
    public bool PayResult { get; set; }
}

/// <summary>The account settings (BfAccountConfig.Config) that the account notifications and payments use.</summary>
public class BfAccountConfigDto
{
    public string PayApiUrl { get; set; }
    public string PfxFileName { get; set; }
    public string PrivatePw { get; set; }
    public string CerFileName { get; set; }
}
