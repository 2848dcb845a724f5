/*
 * Holds the store article repository for the store-facing article service and defines no
 * operations of its own beyond those of its base service.
 */
using Microsoft.Extensions.Logging;
using Volo.Abp.Application.Services;
using Microsoft.AspNetCore.Authorization;

namespace QuaviNia.XTime.Store.Article
{
    /// <summary>
    /// 文章
    /// </summary>
    public class ArticlesAppService : StoreAppService, IArticlesAppService
    {
        private readonly IStoreArticlesRepository _repository;

        public ArticlesAppService(IStoreArticlesRepository repository) 
        {
            _repository = repository;
        }
    }
}
