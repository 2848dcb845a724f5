/*
 * Registers the AutoMapper maps the store-side services use to turn entities such as stores,
 * users, customers, staff, navigations, adverts and appointment orders into DTOs, and to copy
 * create and update requests back onto entities. String converters at the top turn a store's JSON
 * text into opening-hours, phone and e-mail objects for every store map that copies those members,
 * and a second set does the same for the Store.App.Dtos types. The maps hold no state; AutoMapper
 * reads them when the profile is loaded, and nested members reach element maps that are registered
 * further down.
 */
using AutoMapper;
using Volo.Abp.AutoMapper;
using Volo.Abp.Identity;
using QuaviNia.XTime.Site.Advert;
using QuaviNia.XTime.Site.Advert.Admin.Dtos;
using QuaviNia.XTime.Site.Application;
using QuaviNia.XTime.Site.Site;
using QuaviNia.XTime.Site.User;
using QuaviNia.XTime.Site.User.App.Dtos;
using QuaviNia.XTime.Store.Advert.Store.Dtos;
using QuaviNia.XTime.Store.Application;
using QuaviNia.XTime.Store.Application.Store.Dtos;
using QuaviNia.XTime.Store.Appointment;
using QuaviNia.XTime.Store.Appointment.Store.Dtos;
using QuaviNia.XTime.Store.Store;
using QuaviNia.XTime.Store.Store.Dtos;
using QuaviNia.XTime.Store.Store.Store.Dtos;
using QuaviNia.XTime.Store.User;
using QuaviNia.XTime.Store.User.Store.Dtos;
namespace QuaviNia.XTime.Store;

/// <summary>
/// AutoMapper only picks up these maps through a Profile, and all of them are registered in the
/// constructor.
/// </summary>
public class StoreStoreApplicationAutoMapperProfile : Profile
{
    /// <summary>
    /// Each map passes MemberList.Source, so configuration validation checks that every source
    /// member finds a destination member, not the reverse; a new entity property with no DTO
    /// counterpart then fails validation.
    /// </summary>
    public StoreStoreApplicationAutoMapperProfile()
    {
        // The stores' JSON text of opening hours, phones and e-mails, read into the DTO shapes
        // wherever a store map below copies those members.
        CreateMap<string, StoreBusinessHoursDto>().ConvertUsing(s => QuaviNia.XTime.Helper.JsonHelper.Deserialize<StoreBusinessHoursDto>(s) ?? new StoreBusinessHoursDto());
        // When the deserializer returns null, the converter hands back an empty list, so the
        // mapped Phone is an empty list rather than null in that case.
        CreateMap<string, List<StorePhoneConfigDto>>().ConvertUsing(s => QuaviNia.XTime.Helper.JsonHelper.Deserialize<List<StorePhoneConfigDto>>(s) ?? new List<StorePhoneConfigDto>());
        CreateMap<string, List<StoreEmailConfigDto>>().ConvertUsing(s => QuaviNia.XTime.Helper.JsonHelper.Deserialize<List<StoreEmailConfigDto>>(s) ?? new List<StoreEmailConfigDto>());
        //StoreUsers
        CreateMap<Users, StoreUsersCurrentDto>(MemberList.Source);
		
        // The three members are named explicitly, but the conversion itself comes from the string
        // converters above, because the source type is string and the destination type is a DTO.
        CreateMap<Stores, StoreUsersStoreDto>(MemberList.Source)
			.ForMember(x=>x.BusinessHours,x=>x.MapFrom(x=>x.BusinessHours))
			.ForMember(x=>x.Phone,x=>x.MapFrom(x=>x.Phone))
			.ForMember(x=>x.Email,x=>x.MapFrom(x=>x.Email))
			;
			
        //StoreCustomers
        CreateMap<StoreCustomersCreateDto,Customers>(MemberList.Source);
		
        // Update requests are copied onto a Customers entity, and under Source validation every
        // request field must land on an entity member.
        CreateMap<StoreCustomersUpdateDto,Customers>(MemberList.Source);
		
        CreateMap<Customers,StoreCustomersUpdateResponseDto>(MemberList.Source);
        CreateMap<QuaviNia.XTime.Store.Store.Stores, StoreInviteCodeInfo>(MemberList.Source);
        CreateMap<Users, StoreUsersDto>(MemberList.Source);
		
        CreateMap<Users, StoreUsersUpdateResponseDto>(MemberList.Source);
        CreateMap<Customers, StoreCustomersDto>(MemberList.Source);
		
        CreateMap<Stores, StoreCustomersStoreDto>(MemberList.Source)
			.ForMember(x=>x.BusinessHours,x=>x.MapFrom(x=>x.BusinessHours))
			.ForMember(x=>x.Phone,x=>x.MapFrom(x=>x.Phone))
			.ForMember(x=>x.Email,x=>x.MapFrom(x=>x.Email))
			;
        // Two sources fill the same customer user DTO, so it can come from an ABP identity user or
        // from the current-user DTO.
        CreateMap<IdentityUser, StoreCustomerUserDto>(MemberList.Source);
        CreateMap<CurrentUserDto, StoreCustomerUserDto>(MemberList.Source);
        CreateMap<Customers,StoreCustomersUpdateResponseDto>(MemberList.Source);
        CreateMap<QuaviNia.XTime.Site.Site.Categories, CategoriesPageDto>(MemberList.Source);
        // The shop's admin goods detail is reshaped for the store, and its SKU list is converted
        // element by element through the SKU map near the end.
        CreateMap<QuaviNia.XTime.Shop.Goods.Admin.Dto.GoodsDetailDto, StoreGoodsDetailDto>(MemberList.Source);
		
        // Store goods requests map onto the shop's admin request DTOs, and their SKU entries use
        // the StoreGoodsSkuRequestDto map near the end.
        CreateMap<StoreGoodsUpdateRequestDto,QuaviNia.XTime.Shop.Goods.Admin.Dto.GoodsUpdateRequestDto>(MemberList.Source);
		
        CreateMap<StoreGoodsCreateRequestDto,QuaviNia.XTime.Shop.Goods.Admin.Dto.GoodsCreateRequestDto>(MemberList.Source);
        // The store detail, create and update responses handle the JSON members the same way as
        // the user-store map.
        CreateMap<Stores, StoresDto>(MemberList.Source)
			.ForMember(x=>x.BusinessHours,x=>x.MapFrom(x=>x.BusinessHours))
			.ForMember(x=>x.Phone,x=>x.MapFrom(x=>x.Phone))
			.ForMember(x=>x.Email,x=>x.MapFrom(x=>x.Email))
			;
		
        CreateMap<Stores, StoresCreateResponseDto>(MemberList.Source)
			.ForMember(x=>x.BusinessHours,x=>x.MapFrom(x=>x.BusinessHours))
			.ForMember(x=>x.Phone,x=>x.MapFrom(x=>x.Phone))
			.ForMember(x=>x.Email,x=>x.MapFrom(x=>x.Email))
			;
		
        CreateMap<Stores, StoresUpdateResponseDto>(MemberList.Source)
			.ForMember(x=>x.BusinessHours,x=>x.MapFrom(x=>x.BusinessHours))
			.ForMember(x=>x.Phone,x=>x.MapFrom(x=>x.Phone))
			.ForMember(x=>x.Email,x=>x.MapFrom(x=>x.Email))
			;
        // Advert and advert-space entities from the site module get page DTOs from the store's own
        // namespace.
        CreateMap<QuaviNia.XTime.Site.Advert.Adverts, AdvertsPageDto>(MemberList.Source);
        //门店小程序
        CreateMap<ApplicationClients, ApplicationClientsPageResponseDto>(MemberList.Source);
        CreateMap<QuaviNia.XTime.Site.Advert.AdvertSpaces, AdvertSpacesPageDto>(MemberList.Source);
        //人员管理
        CreateMap<QuaviNia.XTime.Store.User.StaffInfos, StaffInfosDto>(MemberList.Source);
		
        CreateMap<StaffInfos, StaffInfosPageDto>(MemberList.Source);
		
        CreateMap<StaffInfos, StaffInfosCreateResponseDto>(MemberList.Source);
		
        CreateMap<StaffInfos, StaffInfosUpdateResponseDto>(MemberList.Source);
		
        CreateMap<AppointmentOrders,AppointmentOrdersDto>(MemberList.Source)
			.ForMember(x=>x.Config,x=>x.MapFrom(x=>x.Config))
			.ForMember(x=>x.Attributes,x=>x.MapFrom(x=>x.Attributes))
			;
		
        // This maps a store into the shape the appointment order DTO uses, and no JSON members are
        // named explicitly here.
        CreateMap<Stores,AppointmentOrdersDtoStore>(MemberList.Source);
        CreateMap<AppointmentSKUs,AppointmentSKUsListDto>(MemberList.Source);
		
        CreateMap<AppointmentSKUs,AppointmentSKUsDto>(MemberList.Source);
        CreateMap<Navigations,NavigationsDto>(MemberList.Source);
		
        CreateMap<Navigations,NavigationsPageResponseDto>(MemberList.Source);
		
        CreateMap<Navigations,NavigationsCreateResponseDto>(MemberList.Source);
		
        CreateMap<Navigations,NavigationsUpdateResponseDto>(MemberList.Source);
        // Store top details get a read map plus two maps that copy create and update requests onto
        // the entity.
        CreateMap<StoreTopDetails, StoreTopDetailsDto>(MemberList.Source);
        CreateMap<StoreTopDetailsCreateDto, StoreTopDetails>(MemberList.Source);
        CreateMap<StoreTopDetailsUpdateDto, StoreTopDetails>(MemberList.Source);
        // The advert entity maps to read, create and update responses, and the two request maps
        // below copy requests back onto it.
        CreateMap<QuaviNia.XTime.Site.Advert.Adverts, AdvertsDto>(MemberList.Source);
        CreateMap<QuaviNia.XTime.Site.Advert.Adverts, AdvertsCreateResponseDto>(MemberList.Source);
        CreateMap<QuaviNia.XTime.Site.Advert.Adverts, AdvertsUpdateResponseDto>(MemberList.Source);
        CreateMap<AdvertsCreateDto, QuaviNia.XTime.Site.Advert.Adverts>(MemberList.Source);
        CreateMap<AdvertsUpdateDto, QuaviNia.XTime.Site.Advert.Adverts>(MemberList.Source);
        // The signed-in customer (Store.App.Dtos) with the stores' JSON text read as above.
        CreateMap<string, Store.App.Dtos.StoreBusinessHoursDto>().ConvertUsing(s => QuaviNia.XTime.Helper.JsonHelper.Deserialize<Store.App.Dtos.StoreBusinessHoursDto>(s) ?? new Store.App.Dtos.StoreBusinessHoursDto());
        // These target types differ from the converters at the top only by namespace, so
        // AutoMapper needs separate converters for them; without them the Store.App.Dtos maps
        // would have no conversion from string to these DTOs.
        CreateMap<string, List<Store.App.Dtos.StorePhoneConfigDto>>().ConvertUsing(s => QuaviNia.XTime.Helper.JsonHelper.Deserialize<List<Store.App.Dtos.StorePhoneConfigDto>>(s) ?? new List<Store.App.Dtos.StorePhoneConfigDto>());
        CreateMap<string, List<Store.App.Dtos.StoreEmailConfigDto>>().ConvertUsing(s => QuaviNia.XTime.Helper.JsonHelper.Deserialize<List<Store.App.Dtos.StoreEmailConfigDto>>(s) ?? new List<Store.App.Dtos.StoreEmailConfigDto>());
        CreateMap<CurrentUserDto, Store.App.Dtos.StoreCustomerUserDto>(MemberList.Source);
        // There is no ForMember here, yet members with matching names still use the converters
        // just above, since the source type is string and a converter exists for the destination
        // type.
        CreateMap<Stores, Store.App.Dtos.StoreCustomersStoreDto>(MemberList.Source);
        CreateMap<AppointmentOrders, Appointment.Store.Dtos.AppointmentOrdersPageResponseDto>(MemberList.Source);
        CreateMap<Stores, Appointment.Store.Dtos.AppointmentOrdersPageResponseDtoStore>(MemberList.Source);
        // SKU categories get a read DTO plus create and update requests copied back onto the
        // entity.
        CreateMap<AppointmentSKUCategories, Appointment.Dtos.AppointmentSKUCategoriesDto>(MemberList.Source);
        CreateMap<Appointment.Dtos.AppointmentSKUCategoriesCreateDto, AppointmentSKUCategories>(MemberList.Source);
        CreateMap<Appointment.Dtos.AppointmentSKUCategoriesUpdateDto, AppointmentSKUCategories>(MemberList.Source);
        // The SKU lists inside the goods maps above.
        CreateMap<QuaviNia.XTime.Shop.Goods.Admin.Dto.GoodsDetailDtoGoodsSku, StoreGoodsDetailDtoGoodsSku>(MemberList.Source);
        // Request SKU entries are converted to the admin SKU request type, so list members holding
        // them can be mapped element by element.
        CreateMap<StoreGoodsSkuRequestDto, QuaviNia.XTime.Shop.Goods.Admin.Dto.GoodsSkuRequestDto>(MemberList.Source);
        // Store orders page: goods lines with their activity and after-sale request.
        CreateMap<QuaviNia.XTime.Shop.Order.OrderGoods, QuaviNia.XTime.Shop.Order.Dto.Admin.ShopOrderGoodsDto>(MemberList.Source);
        // Any order-goods member of the marketing or after-sales type depends on these two maps,
        // because AutoMapper has no other registered way to turn those entities into the info
        // DTOs.
        CreateMap<QuaviNia.XTime.Shop.Marketing.Marketing, QuaviNia.XTime.Shop.Order.Dto.Admin.MarketingInfoDto>(MemberList.Source);
        CreateMap<QuaviNia.XTime.Shop.Order.AfterSalesOrders, QuaviNia.XTime.Shop.Order.Dto.Admin.AfterSalesOrderInfo>(MemberList.Source);
    }
}
