namespace QuaviNia.XTime.Site.Application.Admin.Dtos;

/// <summary>The settings of an application client (ApplicationClients.Config).</summary>
public class ApplicationClientConfigDto
{
    /// <summary>The client's payment sub-merchant id.</summary>
    public string SubMchId { get; set; }
}
