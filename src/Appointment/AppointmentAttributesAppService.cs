/*
 * Application service that receives the appointment attributes repository through its constructor
 * and keeps it in a field. It declares no methods of its own, so everything it exposes comes from
 * its base class or interface.
 */
using Microsoft.AspNetCore.Authorization;
using System.Security.Cryptography;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Authorization;
using Volo.Abp.Data;
using QuaviNia.XTime.Store.Appointment.Dtos;

namespace QuaviNia.XTime.Store.Appointment
{
    /// <summary>
    /// 预约项
    /// </summary>
    public class AppointmentAttributesAppService : StoreAppService, IAppointmentAttributesAppService
    {
        private readonly IAppointmentAttributesRepository _appointmentAttributesRepository;

        public AppointmentAttributesAppService(IAppointmentAttributesRepository appointmentAttributesRepository)
        {
            _appointmentAttributesRepository = appointmentAttributesRepository;
        }
    }
}
