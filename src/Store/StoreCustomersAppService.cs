/*
 * Basic API service for store customer records, built directly on the ABP application service
 * base; it only keeps the injected customer repository.
 */
using Microsoft.AspNetCore.Authorization;
using Volo.Abp.Application.Services;
using Volo.Abp.Content;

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
