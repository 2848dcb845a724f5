using Volo.Abp.Domain.Entities;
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

/// <summary>A personage's link to a site category; IsHome marks the categories shown with it.</summary>
public class PersonageCategories : Entity<Guid>, IMultiTenant
{
    public Guid? TenantId { get; set; }
    public Guid PersonageId { get; set; }
    public Guid CategoryId { get; set; }
    public int OrderNum { get; set; }
    public bool IsHome { get; set; }
    public int State { get; set; }

    protected PersonageCategories() { }

    public PersonageCategories(Guid id, Guid personageId, Guid categoryId, int orderNum, bool isHome) : base(id)
    {
        PersonageId = personageId;
        CategoryId = categoryId;
        OrderNum = orderNum;
        IsHome = isHome;
    }
}

/// <summary>A personage's link to a speciality.</summary>
public class PersonageSpecialities : Entity<Guid>, IMultiTenant
{
    public Guid? TenantId { get; set; }
    public Guid PersonageId { get; set; }
    public Guid SpecialId { get; set; }
    public int State { get; set; }

    protected PersonageSpecialities() { }

    public PersonageSpecialities(Guid id, Guid personageId, Guid specialId) : base(id)
    {
        PersonageId = personageId;
        SpecialId = specialId;
    }
}

/// <summary>A speciality (a skill a personage is known for).</summary>
public class Specialities : AggregateRoot<Guid>, IMultiTenant
{
    public Guid? TenantId { get; set; }
    public string Title { get; set; }
    public int State { get; set; }

    protected Specialities() { }

    public Specialities(Guid id, string title) : base(id)
    {
        Title = title;
    }
}

/// <summary>A personage's highlight details; Details holds the content as JSON text.</summary>
public class PersonageTopDetails : AggregateRoot<Guid>, IMultiTenant
{
    public Guid? TenantId { get; set; }
    public Guid PersonageId { get; set; }
    public bool IsPublished { get; set; }
    public string Details { get; set; }
    public int State { get; set; }

    protected PersonageTopDetails() { }

    public PersonageTopDetails(Guid id, Guid personageId, bool isPublished, string details) : base(id)
    {
        PersonageId = personageId;
        IsPublished = isPublished;
        Details = details;
    }
}

/// <summary>Repository of the personages' category links.</summary>
public interface IPersonageCategoriesRepository : IRepository<PersonageCategories, Guid>
{
}

/// <summary>Repository of the personages' speciality links.</summary>
public interface IPersonageSpecialitiesRepository : IRepository<PersonageSpecialities, Guid>
{
}

/// <summary>Repository of the specialities.</summary>
public interface ISpecialitiesRepository : IRepository<Specialities, Guid>
{
}

/// <summary>Repository of the personages' highlight details.</summary>
public interface IPersonageTopDetailsRepository : IRepository<PersonageTopDetails, Guid>
{
}
