using Microsoft.AspNetCore.Authorization;
using QuaviNia.XTime.CMS.Category;
using QuaviNia.XTime.CMS.Entity;
using QuaviNia.XTime.Store.Store.Dtos;
using QuaviNia.XTime.CMS.Entity.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.Content;
using QuaviNia.XTime.Common.Extensions;

namespace QuaviNia.XTime.Store.Store
{
	/// <summary>
	/// 商家会员记录表：基础操作 API 实现
	/// </summary>
	public class StoreCustomersAppService : ApplicationService, IStoreCustomersAppService
	{
		private readonly IStoreCustomersRepository _repository;

		public StoreCustomersAppService(IStoreCustomersRepository repository)
		{
			_repository = repository;
		}
	}
}
