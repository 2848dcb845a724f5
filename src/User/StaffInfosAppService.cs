/*
 * Staff application service that only keeps the staff repository given to its constructor and
 * declares no methods. The admin, public and store variants are the ones that query and change
 * StaffInfos records.
 */
using AutoMapper.Internal.Mappers;
using Microsoft.EntityFrameworkCore;
using System.Linq.Dynamic.Core;
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Authorization;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Auditing;
using Volo.Abp.Caching;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Guids;
using Volo.Abp.Users;
using QuaviNia.XTime.Site.Exceptions;
using QuaviNia.XTime.Store.Store;
using Volo.Abp.Security.Claims;
using Microsoft.AspNetCore.Http;

namespace QuaviNia.XTime.Store.User
{
    /// <summary>
    /// 员工表服务
    /// </summary>
    public class StaffInfosAppService : StoreAppService, IStaffInfosAppService
    {
        private readonly IStaffInfosRepository _staffInfosRepository;

        public StaffInfosAppService(IStaffInfosRepository staffInfosRepository)
        {
            _staffInfosRepository = staffInfosRepository;
        }
    }
}
