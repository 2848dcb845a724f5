/*
 * Exposes create, read, update, delete and paged listing of StoreTopDetails records through the
 * generic keyed CRUD base class, gated by the permission names below. Single-record reads and
 * deletes match rows on the StoreId part of the composite key alone.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using QuaviNia.XTime.Store.Store.Dtos;
using Microsoft.AspNetCore.Authorization;
using Volo.Abp.Linq;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.Domain.Repositories;

namespace QuaviNia.XTime.Store.Store 
{
    /// <summary>
    /// 店铺置顶详细
    /// </summary>
    public class StoreTopDetailsAppService : AbstractKeyCrudAppService<StoreTopDetails, StoreTopDetailsDto, StoreTopDetailsKey, Volo.Abp.Application.Dtos.PagedAndSortedResultRequestDto, StoreTopDetailsCreateDto, StoreTopDetailsUpdateDto>, IStoreTopDetailsAppService
    {
        private readonly IStoreTopDetailsRepository _repository;
        /// <summary>
        /// Reading one record and listing share the same permission; create, update and delete each
        /// have their own.
        /// </summary>
        protected override string GetPolicyName { get; set; } = "Store.StoreTopDetails";
        protected override string GetListPolicyName { get; set; } = "Store.StoreTopDetails";
        protected override string CreatePolicyName { get; set; } = "Store.StoreTopDetails.Create";
        protected override string UpdatePolicyName { get; set; } = "Store.StoreTopDetails.Update";
        protected override string DeletePolicyName { get; set; } = "Store.StoreTopDetails.Delete";

        

        public StoreTopDetailsAppService(IStoreTopDetailsRepository repository)
            : base(repository)
        {
            _repository = repository;
            
        }

        /// <summary>
        /// Removes every row whose StoreId equals id.StoreId, so a store with several rows loses
        /// all of them in one call.
        /// </summary>
        protected override Task DeleteByIdAsync(StoreTopDetailsKey id)
        {
            return _repository.DeleteAsync(e => e.StoreId == id.StoreId);
        }

        /// <summary>
        /// Loads with details and returns the first row for the store, or null when the store has
        /// none.
        /// </summary>
        protected override async Task<StoreTopDetails> GetEntityByIdAsync(StoreTopDetailsKey id)
        {
            return await AsyncExecuter.FirstOrDefaultAsync((await _repository.WithDetailsAsync()).Where(e => e.StoreId == id.StoreId));
        }

        /// <summary>
        /// Orders by StoreId so paging is stable when the request gives no sorting.
        /// </summary>
        protected override IQueryable<StoreTopDetails> ApplyDefaultSorting(IQueryable<StoreTopDetails> query)
        {
            return query.OrderBy(e => e.StoreId);
        }
    }
}
