/*
 * Declares a store application service that receives its repository through the constructor and
 * keeps it for the instance's lifetime.
 */
using Microsoft.AspNetCore.Authorization;
using Volo.Abp.Domain.Entities;
using System.Linq.Expressions;

namespace QuaviNia.XTime.Store.Store
{
    public class StoresAppService : StoreAppService, IStoresAppService
    {
        /// <summary>
        /// Readonly, so only the constructor can assign it.
        /// </summary>
        private readonly IStoresRepository _repository;
        public StoresAppService(IStoresRepository repository)
        {
            this._repository = repository;
        }
    }
}
