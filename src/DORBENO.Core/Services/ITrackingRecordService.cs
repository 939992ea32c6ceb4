/*
 * Lists the tracking records for a request, wrapped in a CodeResponse.
 */
using DORBENO.Core.DTO;
using DORBENO.Core.Models;
using DORBENO.Core.Models.Request;

namespace DORBENO.Core.Services;

public interface ITrackingRecordService
{
    Task<CodeResponse<List<TrackingRecordListItemDTO>>> ListTrackingRecords(TrackingRecordRequest trackingRecordRequest);
}
