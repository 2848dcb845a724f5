/*
 * Declares the personage pages visitors see. Both methods take the same request filters.
 */
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using QuaviNia.XTime.Store.Person.Public.Dtos;

namespace QuaviNia.XTime.Store.Person.Public;

/// <summary>Personages as visitors see them.</summary>
public interface IPersonagesPublicAppService : IApplicationService
{
    Task<PagedResultDto<PersonagesPageResponseDto>> GetPageAsync(PersonagesPageRequestDto input);
    /// <summary>
    /// Differs from GetPageAsync only in that each personage also carries its published details.
    /// </summary>
    Task<PagedResultDto<PersonageSpecialColumnsPageResponseDto>> GetSpecialColumnPageAsync(PersonagesPageRequestDto input);
}
