/*
 * Builds the store-facing list of appointment attribute categories for the calling user. It first
 * loads the caller's store user record. It then joins attributes to categories in the database,
 * keeps rows for that user's ChannelId whose category Status is 1, and loads them into memory. The
 * in-memory rows are regrouped into one entry per distinct category, sorted by Sort descending,
 * each holding its attributes' Id, Code and Name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;
using QuaviNia.XTime.Site.Exceptions;
using QuaviNia.XTime.Store.Appointment.Store.Dtos;
using QuaviNia.XTime.Store.Store;

namespace QuaviNia.XTime.Store.Appointment;

public class AppointmentAttributesStoreAppService : StoreAppService,
    IAppointmentAttributesStoreAppService {
    private readonly IAppointmentAttributesRepository _appointmentAttributesRepository;
    private readonly IStoreUsersRepository _storeUsersRepository;
    private readonly IAppointmentSKUAttributesRepository _appointmentSKUAttributesRepository;
    private readonly IAppointmentCategoriesRepository _appointmentCategoriesRepository;

    public AppointmentAttributesStoreAppService(
        IAppointmentAttributesRepository appointmentAttributesRepository,
        IStoreUsersRepository storeUsersRepository,
        IAppointmentSKUAttributesRepository appointmentSKUAttributesRepository,
        IAppointmentCategoriesRepository appointmentCategoriesRepository
    ) {
        _appointmentAttributesRepository = appointmentAttributesRepository;
        _storeUsersRepository = storeUsersRepository;
        _appointmentSKUAttributesRepository = appointmentSKUAttributesRepository;
        _appointmentCategoriesRepository = appointmentCategoriesRepository;
    }

    public async Task<List<AppointmentAttributesListDto>> GetList() {
        // 获取请求用户的门店信息
        Users storeUser = await _storeUsersRepository.FirstOrDefaultAsync(x => x.UserId == CurrentUser.Id);
        // A missing store user record and one whose StoreId is Guid.Empty both raise the same
        // DataNotExistsErrorException with the key "UserStore", so the list is only built for a
        // user tied to a store.
        if (storeUser is null) {
            throw new DataNotExistsErrorException("UserStore");
        }

        if (storeUser.StoreId == Guid.Empty) {
            throw new DataNotExistsErrorException("UserStore");
        }

        // If no attribute row matches the channel and status filter, this list is returned empty
        // instead of raising an error.
        List<AppointmentAttributesListDto> response = new List<AppointmentAttributesListDto>();

        // 1. 获取属性查询
        var attributeQuery = await _appointmentAttributesRepository.GetQueryableAsync();

        // 2. 获取分类查询
        var categoryQuery = await _appointmentCategoriesRepository.GetQueryableAsync();

        // 3. 连接属性和分类，筛选当前渠道和启用的分类
        var attributes = attributeQuery
            .Join(categoryQuery,
                attribute => attribute.CategoryId,
                category => category.Id,
                (attribute, category) => new { attribute, category })
            .Where(x => 
                x.attribute.ChannelId == storeUser.ChannelId && 
                x.category.Status == 1)
            .Select(x => new { 
                Category = x.category, 
                Attribute = x.attribute 
            })
            .ToList();

        // 按分类去重并排序
        var groupedCategories = attributes
            .Select(x => x.Category)
            .DistinctBy(x => x.Id)
            .OrderByDescending(x => x.Sort)
            .ToList();

        // The join is inner, so every category reaching this point has at least one attribute.
        // DistinctBy on Id runs in memory after ToList, so a category shared by many attributes
        // appears once. Example: A1 and A2 in C1 (Sort 5) and A3 in C2 (Sort 9) give C2 with [A3]
        // first, then C1 with [A1, A2].
        if (groupedCategories.Any()) {
            // 遍历每个分类
            groupedCategories.ForEach(x => {
                // 获取当前分类下的属性
                List<AppointmentAttributesListDtoAttribute> attributeList = new List<AppointmentAttributesListDtoAttribute>();
                // Filters the whole loaded list again for each category. Within a category,
                // attributes keep the order in which the joined query returned them.
                var categoryAttributes = attributes
                    .Where(s => s.Category.Id == x.Id)
                    .Select(m => m.Attribute)
                    .ToList();

                if (categoryAttributes.Any()) {
                    categoryAttributes.ForEach(r => {
                        // Only Id, Code and Name are copied from each attribute entity. The
                        // enclosing DTO takes Id, Name and Type from the category.
                        attributeList.Add(new AppointmentAttributesListDtoAttribute() {
                            Id = r.Id,
                            Code = r.Code,
                            Name = r.Name,
                        });
                    });
                }

                // 添加到响应列表
                response.Add(new AppointmentAttributesListDto() {
                    Id = x.Id,
                    Name = x.Name,
                    type = x.Type,
                    Attributes = attributeList,
                });   
            });
        }

        // Categories come out highest Sort first. Each category's attributes come only from rows
        // matching the caller's channel.
        return response;
    }
}
