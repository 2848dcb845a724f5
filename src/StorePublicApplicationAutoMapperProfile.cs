/*
 * Defines the AutoMapper maps that turn store, site, CMS, personage and appointment entities into
 * the public DTOs sent to clients. Most maps copy members by matching names, and MemberList.Source
 * checks source members rather than destination ones. The store maps add two kinds of rules.
 * Public counters are shown as the real count plus a virtual count. Business hours, phone and
 * email are stored as JSON text and are parsed into typed objects and lists. The module loads this
 * profile by assembly scan, so none of these maps has to be registered on its own.
 */
using AutoMapper;
using QuaviNia.XTime.Personage.Person;
using QuaviNia.XTime.Store.Application;
using QuaviNia.XTime.Store.Application.Public.Dtos;
using QuaviNia.XTime.Store.Appointment;
using QuaviNia.XTime.Store.Appointment.Public.Dtos;
using QuaviNia.XTime.Store.Person.Public.Dtos;
using QuaviNia.XTime.Store.Store.Public.Dtos;
using QuaviNia.XTime.Store.User;
using QuaviNia.XTime.Store.User.Public.Dtos;
using CategoriesPageDto = QuaviNia.XTime.Store.Store.Public.Dtos.CategoriesPageDto;
using StoreBusinessHoursDto = QuaviNia.XTime.Store.Store.Public.Dtos.StoreBusinessHoursDto;
using StoresDto = QuaviNia.XTime.Store.Store.Public.Dtos.StoresDto;
using StoresPageDto = QuaviNia.XTime.Store.Store.Public.Dtos.StoresPageDto;

namespace QuaviNia.XTime.Store;

public class StorePublicApplicationAutoMapperProfile : Profile
{
    /// <summary>
    /// Each CreateMap registers one source-to-destination pair. For the counters, a store with
    /// ViewCount 120 and VirtualViewCount 30 is shown with ViewCount 150. A null BusinessHours
    /// falls back to "{}" and yields a StoreBusinessHoursDto with default values. A null Phone or
    /// Email falls back to "[]" and yields an empty list. Malformed JSON makes JsonSerializer throw
    /// a JsonException during mapping. The two-argument MapFrom lambdas run in memory on loaded
    /// entities rather than being translated into query projections.
    /// </summary>
    public StorePublicApplicationAutoMapperProfile()
    {
        // 组合字段开始
        
        // 门店分页
        CreateMap<Store.Stores, StoresPageDto>(MemberList.Source)
            .ForMember(x => x.ViewCount, opt => opt.MapFrom(src => src.ViewCount + src.VirtualViewCount))
            .ForMember(x => x.FavoriteCount, opt => opt.MapFrom(src => src.FavoriteCount + src.VirtualFavoriteCount))
            .ForMember(x => x.ShareCount, opt => opt.MapFrom(src => src.ShareCount + src.VirtualShareCount))
            ;
        
        // 门店详情
        CreateMap<Store.Stores, StoresDto>(MemberList.Source)
            .ForMember(x => x.BusinessHours, opt => opt.MapFrom((src, x) => System.Text.Json.JsonSerializer.Deserialize<StoreBusinessHoursDto>(src.BusinessHours ?? "{}")))
            .ForMember(x => x.Phone, opt => opt.MapFrom((src, x) => System.Text.Json.JsonSerializer.Deserialize<List<StorePhoneConfigDto>>(src.Phone ?? "[]")))
            .ForMember(x => x.Email, opt => opt.MapFrom((src, x) => System.Text.Json.JsonSerializer.Deserialize<List<StoreEmailConfigDto>>(src.Email ?? "[]")))
            .ForMember(x => x.ViewCount, opt => opt.MapFrom(src => src.ViewCount + src.VirtualViewCount))
            .ForMember(x => x.FavoriteCount, opt => opt.MapFrom(src => src.FavoriteCount + src.VirtualFavoriteCount))
            .ForMember(x => x.ShareCount, opt => opt.MapFrom(src => src.ShareCount + src.VirtualShareCount))
            ;
        
        // 分类分页
        CreateMap<QuaviNia.XTime.Site.Site.Categories, CategoriesPageDto>(MemberList.Source);
        //广告位分页
        CreateMap<QuaviNia.XTime.Site.Advert.Adverts, QuaviNia.XTime.Store.Advert.Public.Dtos.AdvertsPageResponseDto>(MemberList.Source);
        // 文章分页
        CreateMap<QuaviNia.XTime.CMS.Article.Articles, Article.Public.Dtos.ArticlesPageDto>(MemberList.Source);
        // 文章详情
        CreateMap<CMS.Article.Public.Dtos.ArticlesDto, Article.Public.Dtos.ArticlesDto>(MemberList.Source); 
        //技师详情
        CreateMap<StaffInfos, StaffInfosDto>(MemberList.Source);
        //技师分页
        CreateMap<StaffInfos, StaffInfosPageDto>(MemberList.Source);
        
        //导航栏
        CreateMap<Navigations, NavigationsPageResponseDto>(MemberList.Source);
        CreateMap<AppointmentSKUs, AppointmentSKUsPageResponseDto>(MemberList.Source)
        ; 
        //客户-预约-商品类目-关联SKU
        CreateMap<AppointmentAttributes, AppointmentSKUsListDtoCategory>(MemberList.Source);
        //客户-预约-商品类目-编辑类目-属性值
        CreateMap<AppointmentAttributes, AppointmentSKUsListDtoAttribute>(MemberList.Source);
        //客户-预约-商品类目-关联SKU
        CreateMap<AppointmentSKUs, AppointmentSKUsListDtoSKU>(MemberList.Source);
        
        // 预约商品分页
        CreateMap<AppointmentSKUs, AppointmentSKUsPageResponseDto>(MemberList.Source);
        
        // 预约详情
        CreateMap<AppointmentSKUs, AppointmentSKUsDto>(MemberList.Source);
        // Maps store data nested in an appointment detail. It parses the same three JSON fields as
        // the store detail map, but it copies the view, favorite and share counts as stored,
        // without adding the virtual counts.
        CreateMap<Store.Stores, AppointmentSKUsDtoStore>(MemberList.Source)
            .ForMember(x => x.BusinessHours, opt => opt.MapFrom((src, x) => System.Text.Json.JsonSerializer.Deserialize<StoreBusinessHoursDto>(src.BusinessHours ?? "{}")))
            .ForMember(x => x.Phone, opt => opt.MapFrom((src, x) => System.Text.Json.JsonSerializer.Deserialize<List<StorePhoneConfigDto>>(src.Phone ?? "[]")))
            .ForMember(x => x.Email, opt => opt.MapFrom((src, x) => System.Text.Json.JsonSerializer.Deserialize<List<StoreEmailConfigDto>>(src.Email ?? "[]")))
            ;

        //分页或详情外的field,外关联取多个字段用MapFrom,出现报错，先映射
        CreateMap<Appointment.AppointmentCategories, AppointmentSKUsListDtoCategory>(MemberList.Source); 
        CreateMap<AppointmentAttributes, AppointmentSKUsListDtoAttribute>(MemberList.Source); 
        CreateMap<AppointmentSKUs, AppointmentSKUsListDtoSKU>(MemberList.Source);
        CreateMap<AppointmentSKUs, AppointmentSKUsPageResponseDto>(MemberList.Source); 
        CreateMap<AppointmentSKUs, AppointmentSKUsDto>(MemberList.Source); 
        //技师分页
        CreateMap<Personages, PersonagesPageResponseDto>(MemberList.Source); 
        //个性专栏
        CreateMap<Personages, PersonageSpecialColumnsPageResponseDto>(MemberList.Source); 
        // Channel tags map to their page DTO by member name only.
        CreateMap<QuaviNia.XTime.Store.Common.ChannelTags, QuaviNia.XTime.Store.Common.Public.Dtos.ChannelTagsPageDto>(MemberList.Source);
        // Appointment orders map by member name into the create response, page and detail DTOs,
        // with no custom member rules.
        CreateMap<AppointmentOrders, Appointment.App.Dtos.AppointmentOrdersCreateResponseDto>(MemberList.Source);
        CreateMap<AppointmentOrders, Appointment.App.Dtos.AppointmentOrdersPageResponseDto>(MemberList.Source);
        CreateMap<AppointmentOrders, Appointment.App.Dtos.AppointmentOrdersDto>(MemberList.Source);
        // Maps store data nested in an order detail. No JSON parsing rules are set here, unlike
        // the store maps above, so every member is copied by name.
        CreateMap<Store.Stores, Appointment.App.Dtos.AppointmentOrdersDtoStore>(MemberList.Source);
    }
}
