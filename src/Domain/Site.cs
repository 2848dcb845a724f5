using Volo.Abp.Domain.Repositories;

namespace QuaviNia.XTime.Store.Site;

/// <summary>
/// The site's master categories, as the Store module reads them.
/// </summary>
public interface ICategoriesRepository : IRepository<QuaviNia.XTime.Site.Site.Categories, Guid> { }
