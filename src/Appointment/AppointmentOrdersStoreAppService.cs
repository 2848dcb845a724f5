/*
 * Serves store-side listing, reading and editing of appointment orders, limited to the store that
 * the signed-in user belongs to. Each public method first looks up the caller's store-user record
 * and throws DataNotExistsErrorException if there is none. It then filters orders by that record's
 * StoreId, so orders from other stores can't be read or changed here. Paging counts the filtered
 * rows before fetching one page, and each order is joined to its store for the returned DTO.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Domain.Repositories;
using QuaviNia.XTime.Store.Appointment.Manager;
using QuaviNia.XTime.Store.Appointment.Store.Dtos;
using QuaviNia.XTime.Store.Store;

namespace QuaviNia.XTime.Store.Appointment
{
    /// <summary>
    /// 预约订单接口实现
    /// </summary>
    public class AppointmentOrdersStoreAppService : StoreAppService, IAppointmentOrdersStoreAppService
    {
        private readonly IAppointmentOrdersRepository _appointmentOrdersRepository;
        private readonly AppointmentOrdersManager _appointmentOrdersManager;
        private readonly IAppointmentSKUsRepository _appointmentSKUsRepository;
        /// <summary>
        /// Used only to fill the store part of the returned DTOs; orders are never filtered through
        /// it.
        /// </summary>
        private readonly IStoresRepository _storesRepository;
        /// <summary>
        /// Maps the current user to a store; every method depends on this lookup before it touches
        /// any order.
        /// </summary>
        private readonly IStoreUsersRepository _storeUsersRepository;
        private readonly IAppointmentAttributesRepository _appointmentAttributesRepository;
        public AppointmentOrdersStoreAppService(IAppointmentOrdersRepository appointmentOrdersRepository,
            AppointmentOrdersManager appointmentOrdersManager,
            IAppointmentSKUsRepository appointmentSKUsRepository,
            IStoresRepository storesRepository,
            IStoreUsersRepository storeUsersRepository,
            IAppointmentAttributesRepository appointmentAttributesRepository)
        {
            _appointmentOrdersRepository = appointmentOrdersRepository;
            _appointmentOrdersManager = appointmentOrdersManager;
            _appointmentSKUsRepository = appointmentSKUsRepository;
            _storesRepository = storesRepository;
            _appointmentAttributesRepository = appointmentAttributesRepository;
            _storeUsersRepository = storeUsersRepository;
        }

        /// <summary>
        /// Returns one page of the caller's store orders, newest first, with TotalCount set to the
        /// full filtered count. For example, SkipCount 20 and MaxResultCount 10 return the 21st to
        /// 30th newest orders.
        /// </summary>
        public virtual async Task<PagedResultDto<AppointmentOrdersPageResponseDto>> GetPageAsync(AppointmentOrdersPageRequestDto input)
        {
            var storeUser = await _storeUsersRepository.FirstOrDefaultAsync(x => x.UserId == CurrentUser.Id).ConfigureAwait(false);
            if (storeUser == null)
            {
                throw new QuaviNia.XTime.Site.Exceptions.DataNotExistsErrorException(nameof(storeUser));
            }
            var queryable = await _appointmentOrdersRepository.GetQueryableAsync().ConfigureAwait(false);
            // WhereIf adds the status condition only when input.Status has a value, so a null
            // Status lists orders of every status.
            var queryWhere = queryable.Where(x => x.StoreId == storeUser.StoreId).WhereIf(input.Status != null, x => x.Status == input.Status);

            var s = await _storesRepository.GetQueryableAsync().ConfigureAwait(false);
            // The group join followed by DefaultIfEmpty makes this a left join, so an order whose
            // store row is missing is still listed with Store set to null.
            var query = from order in queryWhere
                        join store in s on order.StoreId equals store.Id
                        into _
                        from store in _.DefaultIfEmpty()
                        select new
                        {
                            Order = order,
                            Store = store
                        };

            // The count is taken before sorting and paging, so it covers every matching order, not
            // just the current page.
            long count = await AsyncExecuter.CountAsync(query).ConfigureAwait(false);

            List<AppointmentOrdersPageResponseDto> dtoList = new List<AppointmentOrdersPageResponseDto>();
            // When nothing matches, the page query is skipped and an empty Items list is returned
            // with TotalCount 0.
            if (count > 0)
            {
                // Sorting has to come before PageBy; paging an unsorted query would give no
                // defined set of rows for each page.
                var list = await AsyncExecuter.ToListAsync(query
                     .OrderByDescending(x => x.Order.CreationTime)
                     .PageBy(input.SkipCount, input.MaxResultCount)).ConfigureAwait(false);

                foreach (var item in list)
                {
                    var dto = ObjectMapper.Map<AppointmentOrders, AppointmentOrdersPageResponseDto>(item.Order);
                    // item.Store can be null here because of the left join above.
                    dto.Store = ObjectMapper.Map<Stores, AppointmentOrdersPageResponseDtoStore>(item.Store);
                    dtoList.Add(dto);
                }
            }
            return new PagedResultDto<AppointmentOrdersPageResponseDto>()
            {
                TotalCount = count,
                Items = dtoList
            };
        }

        /// <summary>
        /// Returns one order with its store details, and throws if the order doesn't exist or
        /// belongs to another store.
        /// </summary>
        public virtual async Task<AppointmentOrdersDto> SelectAsync(Guid id)
        {
            var storeUser = await _storeUsersRepository.FirstOrDefaultAsync(x => x.UserId == CurrentUser.Id).ConfigureAwait(false);
            if (storeUser == null)
            {
                throw new QuaviNia.XTime.Site.Exceptions.DataNotExistsErrorException(nameof(storeUser));
            }
            // Matching on both Id and StoreId makes an order from another store look the same as
            // one that doesn't exist.
            var order = await _appointmentOrdersRepository.FirstOrDefaultAsync(x => x.Id == id && x.StoreId == storeUser.StoreId).ConfigureAwait(false);
            if (order == null)
            {
                throw new QuaviNia.XTime.Site.Exceptions.DataNotExistsErrorException(nameof(id));
            }

            var orderDto = ObjectMapper.Map<AppointmentOrders, AppointmentOrdersDto>(order);

            // The store is loaded in a second query. If it isn't found, orderDto.Store is left as
            // it came from the order mapping.
            var store = await _storesRepository.FirstOrDefaultAsync(x => x.Id == order.StoreId).ConfigureAwait(false);
            if (store != null)
            {
                orderDto.Store = ObjectMapper.Map<Stores, AppointmentOrdersDtoStore>(store);
            }

            return orderDto;
        }

        /// <summary>
        /// Changes the status and remark of one order in the caller's store. It throws
        /// DataNotExistsErrorException when the caller has no store or the order can't be found
        /// there.
        /// </summary>
        public virtual async Task UpdateAsync(Guid id, AppointmentOrdersUpdateDto input)
        {
            var storeUser = await _storeUsersRepository.FirstOrDefaultAsync(x => x.UserId == CurrentUser.Id).ConfigureAwait(false);
            if (storeUser == null)
            {
                throw new QuaviNia.XTime.Site.Exceptions.DataNotExistsErrorException(nameof(storeUser));
            }
            var order = await _appointmentOrdersRepository.FirstOrDefaultAsync(x => x.Id == id && x.StoreId == storeUser.StoreId).ConfigureAwait(false);
            if (order == null)
            {
                throw new QuaviNia.XTime.Site.Exceptions.DataNotExistsErrorException(nameof(id));
            }
            // Both changes go through the entity's own methods and are applied before the single
            // UpdateAsync call saves them.
            order.ChangeStatus(input.Status);
            order.ChangeRemark(input.Remark);
            await _appointmentOrdersRepository.UpdateAsync(order).ConfigureAwait(false);
        }
    }
}
