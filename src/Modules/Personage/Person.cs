using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.MultiTenancy;

namespace QuaviNia.XTime.Personage.Person;

/// <summary>A yes/no option of a personage feature.</summary>
public enum FeatureOption
{
    否 = 0,
    是 = 1
}

/// <summary>
/// A personage (a person shown to the public, such as a technician). State 0 marks a live row;
/// Published says whether the personage is featured.
/// </summary>
public class Personages : CreationAuditedAggregateRoot<Guid>, IMultiTenant
{
    public Guid? TenantId { get; set; }
    public string Name { get; set; }
    public string Tel { get; set; }
    public int Type { get; set; }
    public FeatureOption Published { get; set; }
    public int State { get; set; }

    protected Personages() { }

    public Personages(Guid id, string name, string tel, int type, FeatureOption published) : base(id)
    {
        Name = name;
        Tel = tel;
        Type = type;
        Published = published;
    }
}

/// <summary>Repository of the personages.</summary>
public interface IPersonagesRepository : IRepository<Personages, Guid>
{
}
