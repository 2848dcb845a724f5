/*
 * Registers AutoMapper maps from store, user, staff and appointment SKU entities, and from ABP
 * identity users, to admin DTOs. Every CreateMap passes MemberList.Source, so configuration
 * validation checks the source members rather than the destination members. Maps that expose a
 * store's business hours, phone or email send those fields through GetBusinessTimes, GetPhoneList
 * and GetEmailList instead of copying them by name.
 */
using AutoMapper;

namespace QuaviNia.XTime.Store
{
    public partial class StoreAdminApplicationAutoMapperProfile : Profile
    {
        /// <summary>
        /// All maps are built in the constructor, so a new map means another CreateMap call here.
        /// </summary>
        public StoreAdminApplicationAutoMapperProfile()
        {
            // The resolver lambdas read only the source entity and ignore the dto argument. Four
            // store maps repeat these three members, so a change to one conversion has to be
            // repeated in each of them to keep them alike.
            CreateMap<Store.Stores, Store.Admin.Dtos.StoresDto>(MemberList.Source)
                .ForMember(x => x.BusinessHours, options => options.MapFrom((stores, dto) => GetBusinessTimes(stores.BusinessHours)))
                .ForMember(x => x.Phone, options => options.MapFrom((stores, dto) => GetPhoneList(stores.Phone)))
                .ForMember(x => x.Email, options => options.MapFrom((stores, dto) => GetEmailList(stores.Email)));

            // With no ForMember calls, this page DTO copies same-named members as they are and
            // applies none of the helper conversions.
            CreateMap<Store.Stores, Store.Admin.Dtos.StoresPageDto>(MemberList.Source);

            CreateMap<Store.Stores, Store.Admin.Dtos.StoresCreateResponseDto>(MemberList.Source)
                .ForMember(x => x.BusinessHours, options => options.MapFrom((stores, dto) => GetBusinessTimes(stores.BusinessHours)))
                .ForMember(x => x.Phone, options => options.MapFrom((stores, dto) => GetPhoneList(stores.Phone)))
                .ForMember(x => x.Email, options => options.MapFrom((stores, dto) => GetEmailList(stores.Email)));

            CreateMap<Store.Stores, Store.Admin.Dtos.StoresUpdateResponseDto>(MemberList.Source)
                .ForMember(x => x.BusinessHours, options => options.MapFrom((stores, dto) => GetBusinessTimes(stores.BusinessHours)))
                .ForMember(x => x.Phone, options => options.MapFrom((stores, dto) => GetPhoneList(stores.Phone)))
                .ForMember(x => x.Email, options => options.MapFrom((stores, dto) => GetEmailList(stores.Email)));

            // User maps rely only on name matching and convert no field.
            CreateMap<Store.Users, Store.Admin.Dtos.StoreUsersDto>(MemberList.Source);

            CreateMap<Store.Stores, Store.Admin.Dtos.StoreUsersStoreDto>(MemberList.Source)
                .ForMember(x => x.BusinessHours, options => options.MapFrom((stores, dto) => GetBusinessTimes(stores.BusinessHours)))
                .ForMember(x => x.Phone, options => options.MapFrom((stores, dto) => GetPhoneList(stores.Phone)))
                .ForMember(x => x.Email, options => options.MapFrom((stores, dto) => GetEmailList(stores.Email)));

            CreateMap<Store.Users, Store.Admin.Dtos.StoreUsersUpdateResponseDto>(MemberList.Source);

            // Identity users map both to the framework's user DTO and to the site's current-user
            // DTO.
            CreateMap<Volo.Abp.Identity.IdentityUser, Volo.Abp.Identity.IdentityUserDto>(MemberList.Source);
            CreateMap<Volo.Abp.Identity.IdentityUser, QuaviNia.XTime.Site.User.App.Dtos.CurrentUserDto>(MemberList.Source);

            CreateMap<User.StaffInfos, User.Admin.Dtos.StaffInfosDto>(MemberList.Source);
            CreateMap<User.StaffInfos, User.Admin.Dtos.StaffInfosPageDto>(MemberList.Source);
            CreateMap<User.StaffInfos, User.Admin.Dtos.StaffInfosCreateResponseDto>(MemberList.Source);
            CreateMap<User.StaffInfos, User.Admin.Dtos.StaffInfosUpdateResponseDto>(MemberList.Source);

            CreateMap<Appointment.AppointmentSKUs, Appointment.Admin.Dtos.AppointmentSKUsPageResponseDto>(MemberList.Source);
            CreateMap<Appointment.AppointmentSKUs, Appointment.Admin.Dtos.AppointmentSKUsDto>(MemberList.Source);
            // Only the phone is converted here. Business hours and email get no helper conversion
            // in this map.
            CreateMap<Store.Stores, Appointment.Admin.Dtos.AppointmentSKUsDtoStore>(MemberList.Source)
                .ForMember(x => x.Phone, options => options.MapFrom((stores, dto) => GetPhoneList(stores.Phone)));
        }
    }
}
