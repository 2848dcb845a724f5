/*
 * Handles the calling user's appointment orders: creating one, paging through them with their
 * stores, reading one and cancelling one. The page, read and cancel paths all filter on CreatorId
 * equal to the current user's Id, so a user only reaches orders they created. Creation hands the
 * input to AppointmentOrdersManager to build the entity and then persists it through the orders
 * repository. The reads map entities to DTOs with ObjectMapper and attach store data from the
 * stores repository.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Data;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using QuaviNia.XTime.Helper;
using QuaviNia.XTime.Site.Exceptions;
using QuaviNia.XTime.Store;
using QuaviNia.XTime.Store.Appointment.App.Dtos;
using QuaviNia.XTime.Store.Appointment.Manager;
using QuaviNia.XTime.Store.Store;
using Stores = QuaviNia.XTime.Store.Store.Stores;
using AppointmentOrdersDtoStore = QuaviNia.XTime.Store.Appointment.App.Dtos.AppointmentOrdersDtoStore;

namespace QuaviNia.XTime.Store.Appointment;

public class AppointmentOrdersAppService : StoreAppService,
    IAppointmentOrdersAppService {
    private readonly IAppointmentOrdersRepository _appointmentOrdersRepository;
    private readonly AppointmentOrdersManager _appointmentOrdersManager;
    private readonly IAppointmentSKUsRepository _appointmentSKUsRepository;
    private readonly IStoresRepository _storesRepository;

    public AppointmentOrdersAppService(
        IAppointmentOrdersRepository appointmentOrdersRepository,
        AppointmentOrdersManager appointmentOrdersManager,
        IAppointmentSKUsRepository appointmentSKUsRepository,
        IStoresRepository storesRepository
    ) {
        _appointmentOrdersRepository = appointmentOrdersRepository;
        _appointmentOrdersManager = appointmentOrdersManager;
        _appointmentSKUsRepository = appointmentSKUsRepository;
        _storesRepository = storesRepository;
    }

    /// <summary>
    /// Reads the caller's Id with .Value, so an authenticated user is required. Config is
    /// serialised to JSON before it reaches the manager. Any exception from the Id access, the
    /// manager, the insert or the mapping is replaced by a UserFriendlyException keyed
    /// "AppointmentOrdersCreate", so the caller never sees the original error.
    /// </summary>
    public async Task<AppointmentOrdersCreateResponseDto> InsertAsync(AppointmentOrdersCreateDto input) {
        try {
            AppointmentOrders order = await _appointmentOrdersManager.CreateAsync(
                this.CurrentUser.Id.Value,
                input.SKUId,
                input.UserName,
                input.AppointmentStartDateTime,
                input.AppointmentEndDateTime,
                input.AppointmentPhone,
                input.Message,
                JsonHelper.SerializeObject(input.Config)
            );

            // The response is mapped from the entity that InsertAsync returns, not from the one
            // the manager built.
            order = await this._appointmentOrdersRepository.InsertAsync(order);
            return ObjectMapper.Map<AppointmentOrders, AppointmentOrdersCreateResponseDto>(order);
        } catch (Exception) {
            throw new UserFriendlyException("AppointmentOrdersCreate");
        }
    }

    public virtual async Task<PagedResultDto<AppointmentOrdersPageResponseDto>> GetPageAsync(AppointmentOrdersPageRequestDto input) {
        var queryable = (await this._appointmentOrdersRepository.GetQueryableAsync())
            .Where(x => x.CreatorId == CurrentUser.Id);

        var stores = (await _storesRepository.GetQueryableAsync());
        // This is an inner join on StoreId, so an order whose store row is absent is dropped from
        // both the total count and the returned page.
        var query = queryable.Join(
                stores,
                left => left.StoreId,
                right => right.Id,
                (left, right) => new { 
                    AppointmentOrders = left,
                    Stores = right,
                }
            )
            .Select(x => new { 
                AppointmentOrders = x.AppointmentOrders,
                Stores = x.Stores,
            });

        //Get the total count
        long totalCount = query.LongCount();

        //Newest first, then paging
        query = ApplyPaging(query.OrderByDescending(x => x.AppointmentOrders.CreationTime), input);

        //Execute the query and get the items
        var result = query.ToList();
        List<AppointmentOrdersPageResponseDto> items = new List<AppointmentOrdersPageResponseDto>();
        if (result.Any()) {
            result.ForEach(x => {
                // The order and its store are mapped separately. The store mapping then overwrites
                // whatever Store value the order mapping produced.
                AppointmentOrdersPageResponseDto item = ObjectMapper.Map<AppointmentOrders, AppointmentOrdersPageResponseDto>(x.AppointmentOrders);
                item.Store = ObjectMapper.Map<Stores, AppointmentOrdersDtoStore>(x.Stores);
                items.Add(item);
            });
        }
        
        // totalCount was taken from the joined query before ordering and paging, so it counts all
        // of the user's orders that have a store. Example: 23 such orders with a page of 10 give
        // totalCount 23 with at most 10 items.
        return new PagedResultDto<AppointmentOrdersPageResponseDto>(totalCount, items);
    }

    /// <summary>
    /// An order that exists but was created by someone else throws the same
    /// DataNotExistsErrorException as an Id that does not exist.
    /// </summary>
    public virtual async Task<AppointmentOrdersDto> SelectAsync(Guid id) {
        var order = await this._appointmentOrdersRepository.FirstOrDefaultAsync(x => x.Id == id && x.CreatorId == CurrentUser.Id);
        if (order is null) {
            throw new DataNotExistsErrorException(nameof(id));
        }

        AppointmentOrdersDto orderDto = ObjectMapper.Map<AppointmentOrders, AppointmentOrdersDto>(order);
        // The store is fetched in a second query. Unlike GetPageAsync, a missing store does not
        // hide the order; Store then keeps whatever the order mapping set.
        Stores stores = await this._storesRepository.FirstOrDefaultAsync(x => x.Id == order.StoreId);
        if (stores is not null) {
            orderDto.Store = ObjectMapper.Map<Stores, AppointmentOrdersDtoStore>(stores);
        }

        return orderDto;
    }

    /// <summary>
    /// Uses the same ownership filter as SelectAsync. The status change is applied to the loaded
    /// entity and is stored only by the UpdateAsync call that follows.
    /// </summary>
    public virtual async Task CancelAsync(Guid id) {
        AppointmentOrders order = await this._appointmentOrdersRepository.FirstOrDefaultAsync(x => x.Id == id && x.CreatorId == CurrentUser.Id);
        if (order is null) {
            throw new DataNotExistsErrorException(nameof(id));
        }

        order.ChangeStatus(QuaviNia.XTime.Store.Enum.Appointment.OrderStatus.Cancel);
        await this._appointmentOrdersRepository.UpdateAsync(order);
    }
}
