using Volo.Abp.Application.Dtos;
using QuaviNia.XTime.Personage.Person;
using QuaviNia.XTime.Personage.Person.Models;

namespace QuaviNia.XTime.Store.Person.Public.Dtos;

/// <summary>
/// A page request for personages: optional featured-only (IsOptio), type, ids, store, category and
/// name/phone keyword filters; Sorting is a Dynamic LINQ order (newest first when empty).
/// </summary>
public class PersonagesPageRequestDto : PagedAndSortedResultRequestDto
{
    public bool IsOptio { get; set; }
    public int? Type { get; set; }
    public List<Guid> Ids { get; set; }
    public Guid? StoreId { get; set; }
    public Guid? CategoryId { get; set; }
    public string Keyword { get; set; }
}

/// <summary>A personage in a page, with its stores, home categories and specialities.</summary>
public class PersonagesPageResponseDto : EntityDto<Guid>
{
    public string Name { get; set; }
    public int Type { get; set; }
    public FeatureOption Published { get; set; }
    public DateTime CreationTime { get; set; }
    public List<PersonagesPageResponseDtoStore> Stores { get; set; } = new();
    public List<PersonagesPageResponseDtoCategory> Categories { get; set; } = new();
    public List<PersonagesPageResponseDtoSpeciality> Specialities { get; set; } = new();
}

/// <summary>A store of a personage.</summary>
public class PersonagesPageResponseDtoStore : EntityDto<Guid>
{
    public string Name { get; set; }
}

/// <summary>A home category of a personage.</summary>
public class PersonagesPageResponseDtoCategory : EntityDto<Guid>
{
    public string Title { get; set; }
}

/// <summary>A speciality of a personage.</summary>
public class PersonagesPageResponseDtoSpeciality : EntityDto<Guid>
{
    public string Title { get; set; }
}

/// <summary>A personage in a special-column page: as in the plain page, plus its published details.</summary>
public class PersonageSpecialColumnsPageResponseDto : EntityDto<Guid>
{
    public string Name { get; set; }
    public int Type { get; set; }
    public FeatureOption Published { get; set; }
    public DateTime CreationTime { get; set; }
    public List<PersonageSpecialColumnsPageResponseDtoStore> Stores { get; set; } = new();
    public List<PersonageSpecialColumnsPageResponseDtoCategory> Categories { get; set; } = new();
    public List<PersonageSpecialColumnsPageResponseDtoSpeciality> Specialities { get; set; } = new();
    public PersonageTopDetailsContentDto Details { get; set; }
}

/// <summary>A store of a personage.</summary>
public class PersonageSpecialColumnsPageResponseDtoStore : EntityDto<Guid>
{
    public string Name { get; set; }
}

/// <summary>A home category of a personage.</summary>
public class PersonageSpecialColumnsPageResponseDtoCategory : EntityDto<Guid>
{
    public string Title { get; set; }
}

/// <summary>A speciality of a personage.</summary>
public class PersonageSpecialColumnsPageResponseDtoSpeciality : EntityDto<Guid>
{
    public string Title { get; set; }
}
