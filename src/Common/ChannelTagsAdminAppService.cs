/*
 * Keeps one content counter per tag, store and channel in step with the articles that use the tag.
 * Insert adds one to the counter of each distinct tag, creating a row that starts at one when none
 * exists yet. Delete takes one away from existing rows without going below zero and ignores tags
 * that have no row. Update runs delete on the old tags and then insert on the new ones. Each
 * operation does nothing when its input is null or has no tags, and it saves all changed rows in
 * one batch call per kind.
 */
using System.Linq;
using Microsoft.Extensions.Logging;
using Volo.Abp.Application.Services;
using Volo.Abp.Domain.Repositories;
using Microsoft.AspNetCore.Authorization;
using System.Collections.Generic;
using System.Threading.Tasks;
using QuaviNia.XTime.Store.Common.Admin.Dtos;

namespace QuaviNia.XTime.Store.Common
{
    /// <summary>
    /// 栏目标签
    /// </summary>
    public class ChannelTagsAdminAppService: StoreAppService, IChannelTagsAdminAppService
    {
        private readonly IChannelTagsRepository _channelTagsRepository;

        public ChannelTagsAdminAppService(IChannelTagsRepository channelTagsRepository) 
        {
            _channelTagsRepository = channelTagsRepository;
        }


        /// <summary>
        /// 关联栏目标签
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public async Task InsertAsync(ChannelTagsCreateDto input)
        {
            // 添加栏目标签
            if (input != null && input.Tags != null && input.Tags.Any())
            {
                List<ChannelTags> existList = new List<ChannelTags>();
                List<ChannelTags> notExistList = new List<ChannelTags>();

                // DistinctBy keeps the first entry for each id, so a repeated tag is counted once
                // and keeps its first name; for example, [{1,"a"},{1,"b"},{2,"c"}] leads to
                // lookups for ids 1 and 2 only.
                List<ChannelTagsCreateDtoTag> tags = input.Tags.DistinctBy(x => x.Id).ToList();

                foreach (ChannelTagsCreateDtoTag item in tags)
                {
                    // One query runs per tag, matching tag, store and channel together, so the
                    // same tag under another channel or store is a separate counter.
                    ChannelTags exist = await _channelTagsRepository.FirstOrDefaultAsync(x => x.TagId == item.Id && x.StoreId == input.StoreId && x.ChannelId == input.ChannelId).ConfigureAwait(false);

                    if (exist != null)
                    {
                        // Example: an existing row at 4 becomes 5 and is saved in the batch update
                        // below.
                        exist.ContentQuantity += 1;

                        existList.Add(exist);
                    }
                    else
                    {
                        // New rows start with a count of one: this article carries the tag.
                        exist = new ChannelTags(input.TenantId, input.ChannelId, input.StoreId, item.Id, item.Name, 1, 0, false);

                        notExistList.Add(exist);
                    }
                }

                // 已经存在的标签数量更新
                if (existList.Any())
                {
                    // The second argument is autoSave, so the updated counts are flushed
                    // immediately instead of waiting for the unit of work to end.
                    await _channelTagsRepository.UpdateManyAsync(existList, true).ConfigureAwait(false);
                }

                // 不存在的标签新增
                if (notExistList.Any())
                {
                    // New rows are inserted in one batch, also with autoSave.
                    await _channelTagsRepository.InsertManyAsync(notExistList, true).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// 取消栏目标签
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public async Task DeleteAsync(ChannelTagsDeleteDto input)
        {
            // 取消栏目标签
            if (input != null && input.Tags != null && input.Tags.Any())
            {
                List<ChannelTags> existList = new List<ChannelTags>();

                // Duplicate tag ids are collapsed, as on insert, so a tag listed twice is
                // decremented once.
                foreach (ChannelTagsDeleteDtoTag item in input.Tags.DistinctBy(x => x.Id))
                {
                    ChannelTags exist = await _channelTagsRepository.FirstOrDefaultAsync(x => x.TagId == item.Id && x.StoreId == input.StoreId && x.ChannelId == input.ChannelId).ConfigureAwait(false);

                    if (exist != null)
                    {
                        // The counter is clamped at zero: 3 becomes 2, and 0 stays 0.
                        exist.ContentQuantity = (exist.ContentQuantity > 0) ? exist.ContentQuantity - 1 : 0;

                        existList.Add(exist);
                    }
                }

                // 已经存在的标签数量更新
                if (existList.Any())
                {
                    await _channelTagsRepository.UpdateManyAsync(existList, true).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Delete runs before insert, so a tag found in both lists returns to its starting count: a
        /// row at 4 drops to 3 and then rises back to 4. Either argument may be null; that half
        /// then does nothing.
        /// </summary>
        public async Task UpdateAsync(ChannelTagsDeleteDto oldTags, ChannelTagsCreateDto newTags)
        {
            await DeleteAsync(oldTags).ConfigureAwait(false);

            await InsertAsync(newTags).ConfigureAwait(false);
        }
    }
}
