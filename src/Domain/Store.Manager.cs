using Volo.Abp.Domain.Services;

namespace QuaviNia.XTime.Store.Store.Manager;

/// <summary>
/// Builds a store's category links.
/// </summary>
public class CategoriesManager : DomainService
{
    /// <summary>
    /// A new link of the store to the category, counting <paramref name="quantity"/> contents; the
    /// caller inserts it.
    /// </summary>
    public virtual Task<Categories> CreateAsync(Guid? tenantId, Guid storeId, Guid categoryId, int quantity)
        => Task.FromResult(new Categories(tenantId, storeId, categoryId, quantity));
}

/// <summary>
/// Domain service of the categories stores are listed under.
/// </summary>
public class StoreCategoriesManager : DomainService
{
}
