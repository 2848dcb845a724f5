/*
 * Attributes application service that keeps the attributes repository passed to its constructor
 * and declares no methods of its own. It adds no behaviour beyond what it inherits from
 * StoreAppService.
 */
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
using Volo.Abp.Security.Claims;

namespace QuaviNia.XTime.Store.Store
{
    /// <summary>
    /// 属性表服务
    /// </summary>
    public class AttributesAppService : StoreAppService, IAttributesAppService
    {
        private readonly IAttributesRepository _repository;

        public AttributesAppService(IAttributesRepository repository)
        {
            _repository = repository;
        }
    }
}
