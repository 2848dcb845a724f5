/*
 * Provides CRUD for links between appointment SKUs and categories, where a composite key of SKUId
 * and CategoryId identifies each link. The generic base class runs the create, read, list, update
 * and delete flows. This class sets their permission policy names and overrides lookup, deletion
 * and default sorting so that they match on both parts of the key.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.Domain.Repositories;
using QuaviNia.XTime.Store.Appointment.Dtos;

namespace QuaviNia.XTime.Store.Appointment
{
    public class AppointmentSKUCategoriesAppService :
        AbstractKeyCrudAppService
        <
            AppointmentSKUCategories,
            AppointmentSKUCategoriesDto,
            AppointmentSKUCategoriesKey,
            PagedAndSortedResultRequestDto,
            AppointmentSKUCategoriesCreateDto,
            AppointmentSKUCategoriesUpdateDto
        >
        , IAppointmentSKUCategoriesAppService
    {
        private readonly IAppointmentSKUCategoriesRepository _repository;

        /// <summary>
        /// Reading a single link and listing share one policy, while create, update and delete each
        /// require their own suffixed policy.
        /// </summary>
        protected override string GetPolicyName { get; set; } = "Store.AppointmentSKUCategories";
        protected override string GetListPolicyName { get; set; } = "Store.AppointmentSKUCategories";
        protected override string CreatePolicyName { get; set; } = "Store.AppointmentSKUCategories.Create";
        protected override string UpdatePolicyName { get; set; } = "Store.AppointmentSKUCategories.Update";
        protected override string DeletePolicyName { get; set; } = "Store.AppointmentSKUCategories.Delete";

        public AppointmentSKUCategoriesAppService(IAppointmentSKUCategoriesRepository repository) : base(repository)
        {
            _repository = repository;
        }

        /// <summary>
        /// Deletes by a predicate on both key parts instead of by a single id; if no row matches
        /// the pair, nothing is deleted.
        /// </summary>
        protected override Task DeleteByIdAsync(AppointmentSKUCategoriesKey id)
        {
            return _repository.DeleteAsync(e => e.SKUId == id.SKUId && e.CategoryId == id.CategoryId);
        }

        /// <summary>
        /// WithDetailsAsync starts from a query that includes the repository's configured details.
        /// FirstOrDefaultAsync returns null when no link has this SKUId and CategoryId pair.
        /// </summary>
        protected override async Task<AppointmentSKUCategories> GetEntityByIdAsync(AppointmentSKUCategoriesKey id)
        {
            var query = await _repository.WithDetailsAsync().ConfigureAwait(false);
            return await AsyncExecuter.FirstOrDefaultAsync(query.Where(e => e.SKUId == id.SKUId && e.CategoryId == id.CategoryId)).ConfigureAwait(false);
        }

        /// <summary>
        /// Used when the request gives no sorting. Ordering by SKUId alone leaves links of the same
        /// SKU in no defined order.
        /// </summary>
        protected override IQueryable<AppointmentSKUCategories> ApplyDefaultSorting(IQueryable<AppointmentSKUCategories> query)
        {
            return query.OrderBy(e => e.SKUId);
        }
    }
}
