using QuaviNia.XTime.Store.Localization;
using System.Linq.Dynamic.Core;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;

namespace QuaviNia.XTime.Store;

public abstract class StoreAppService : ApplicationService
{
    /// <summary>
    /// Points text lookups at the store resource and object mapping at this module's mapper.
    /// </summary>
    protected StoreAppService()
    {
        LocalizationResource = typeof(StoreResource);
        ObjectMapperContext = typeof(StoreApplicationModule);
    }

    /// <summary>
    /// Sorts the query by the request's Sorting text (when given) and takes the request's page.
    /// </summary>
    protected virtual void ApplySortingAndPaging<T>(ref IQueryable<T> query, PagedAndSortedResultRequestDto input)
    {
        if (!string.IsNullOrWhiteSpace(input.Sorting))
            query = query.OrderBy(input.Sorting);
        query = ApplyPaging(query, input);
    }

    /// <summary>The request's page of the query.</summary>
    protected virtual IQueryable<T> ApplyPaging<T>(IQueryable<T> query, IPagedResultRequest input)
        => query.PageBy(input);
}
