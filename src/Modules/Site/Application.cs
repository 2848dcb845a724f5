using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;

namespace QuaviNia.XTime.Site.Application;

/// <summary>
/// A client of an application (a mini program, an app, a site). Config is its JSON settings
/// (for example the payment sub-merchant id).
/// </summary>
public class ApplicationClients : AggregateRoot<Guid>
{
    public Guid ApplicationId { get; set; }
    public string Name { get; set; }
    public string Config { get; set; }

    protected ApplicationClients() { }

    public ApplicationClients(Guid id, Guid applicationId, string name, string config) : base(id)
    {
        ApplicationId = applicationId;
        Name = name;
        Config = config;
    }
}

/// <summary>Repository of the application clients.</summary>
public interface IApplicationClientsRepository : IRepository<ApplicationClients, Guid>
{
}
