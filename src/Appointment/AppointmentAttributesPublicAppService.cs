/*
 * Builds the public list of appointment attribute groups for one channel. GetList joins attributes
 * to their categories in one query. It keeps pairs whose attribute ChannelId matches the request
 * and whose category Status casts to 1, then loads them into memory. From those rows it takes
 * distinct categories ordered by Sort and attaches to each the Id, Code and Name of its
 * attributes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QuaviNia.XTime.Store.Appointment.Public.Dtos;
using QuaviNia.XTime.Store.Store;

namespace QuaviNia.XTime.Store.Appointment
{
    /// <summary>
    ///   预约项
    /// </summary>
    public class AppointmentAttributesPublicAppService : StoreAppService, IAppointmentAttributesPublicAppService
    {
        private readonly IAppointmentAttributesRepository _appointmentAttributesRepository;
        private readonly IAppointmentCategoriesRepository _appointmentCategoriesRepository;
        private readonly IStoreUsersRepository _storeUsersRepository;
        private readonly IAppointmentSKUAttributesRepository _appointmentSKUAttributesRepository;

        public AppointmentAttributesPublicAppService(
            IAppointmentAttributesRepository appointmentAttributesRepository,
            IStoreUsersRepository storeUsersRepository,
            IAppointmentSKUAttributesRepository appointmentSKUAttributesRepository,
            IAppointmentCategoriesRepository appointmentCategoriesRepository
            )
        {
            _appointmentAttributesRepository = appointmentAttributesRepository;
            _storeUsersRepository = storeUsersRepository;
            _appointmentSKUAttributesRepository = appointmentSKUAttributesRepository;
            _appointmentCategoriesRepository = appointmentCategoriesRepository;
        }

        /// <summary>
        /// 获取预约属性
        /// </summary>
        /// <returns></returns>
        public async Task<List<AppointmentAttributesListDto>> GetList(AppointmentAttributesListRequestDto input)

        {
            var response = new List<AppointmentAttributesListDto>();
            //分类
            var amqueryable = await _appointmentAttributesRepository.GetQueryableAsync().ConfigureAwait(false);
            var accqueryable = await _appointmentCategoriesRepository.GetQueryableAsync().ConfigureAwait(false);

            // The inner join drops attributes whose CategoryId matches no category; the join and
            // filter are composed on the queryables and run once, at ToList.
            var attributes = amqueryable.Join(accqueryable, attribute => attribute.CategoryId, category => category.Id,
                (attribute, category) => new
                {
                    attribute,
                    category
                })
                .Where(
                x => x.attribute.ChannelId == input.ChannelId && (int)x.category.Status == 1)

                .Select(x => new { Category = x.category, Attribute = x.attribute })
                .ToList();
            // A category appears once per matching attribute, so a category with three attributes
            // yields three rows but one entry here; higher Sort values come first.
            var categories = attributes.Select(x => x.Category).DistinctBy(x => x.Id).OrderByDescending(x => x.Sort).ToList();

            // With no matching rows the method returns an empty list, not null.
            if (categories.Any())
            {
                categories.ForEach(x =>
                {
                    var attributeList = new List<AppointmentAttributesListDtoAttribute>();


                    // Filters the in-memory rows again for each category; since categories come
                    // only from these rows, each category gets at least one attribute.
                    var xAttributes = attributes.Where(s => s.Category.Id == x.Id).Select(m => m.Attribute).ToList();
                    if (xAttributes.Any())
                    {
                        xAttributes.ForEach(r =>
                        {
                            attributeList.Add(new
                             AppointmentAttributesListDtoAttribute()
                            {
                                Id = r.Id,
                                Code = r.Code,
                                Name = r.Name
                            });
                        });
                    }

                    // Output order follows the Sort-descending category order computed above.
                    response.Add(new AppointmentAttributesListDto()
                    {
                        Id = x.Id,
                        Name = x.Name,
                        type = x.Type,
                        Attributes = attributeList

                    });
                });
            }
            return response;

        }
    }
}
