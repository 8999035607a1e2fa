/*
 * Acts as a scheduling request that polls the push-notification API with the current launch number
 * and schedules each returned message through the notification manager. It also tells the
 * scheduler how long to wait before polling again. A failed fetch yields the 300-second default
 * instead.
 */
using Common.Core.Helpers;
using Common.Core.Interfaces;
using Common.Infrastructure.Common;
using Common.Infrastructure.Common.Web;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Logics.Cancellation;
using Common.Infrastructure.Logics.Loggers;
using Common.Web.DataModels.PushNotifications;
using Common.Web.Enums;
using Common.Web.Helpers;
using Common.Web.Interfaces;
using Luminar.DAM.Core.Settings;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Luminar.DAM.AppBase.Models;

public class SydalinNotificationRequest : ISchedulingRequest
{
    private readonly INotificationManager _notificationManager;
    private readonly IPushNotificationApiHelper _apiHelper;
    private readonly IDAMSettings _settings;
    private readonly Seconds _defaultInterval = new Seconds(300);

   public SydalinNotificationRequest(INotificationManager notificationManager, IPushNotificationApiHelper apiHelper, IDAMSettings settings)
    {
        _notificationManager = notificationManager;
        _apiHelper = apiHelper;
        _settings = settings;
    }

    public async Task<Seconds> GetNextIntervalAsync()
    {
        var data = await GetNotificationDataAsync();
        return data != null ? GetNextInterval(data) : _defaultInterval;
    }

    private Seconds GetNextInterval(PushNotificationResponse data)
    {
        var now = DateTimeHelper.GetTimeStamp();
        // Seconds until the server wants the next poll; for example, Next=1600 with now=1000 gives
        // 600.
        var next = data.Next - now;

        // Null entries are skipped. A Start already in the past gives a start time before now, and
        // that time is still passed on.
        foreach (var item in data.Result.WhereNotNull())
        {
            var start = item.Start - now;

            var startTime = DateTime.Now.AddSeconds(start);
            // End is also measured from now. For example, with now=1000,
            // Start=1100 and End=1200, the start is 100 seconds away and the end is 200 seconds
            // away.
            var endTime = DateTime.Now.AddSeconds(item.End - now);
            // Messages whose end time has already passed are dropped and never scheduled.
            if (endTime > DateTime.Now)
            {
                _notificationManager.SendDeferredNotification(item.Title, item.Text, startTime);
            }
        }

        return new Seconds(next);
    }

    private async Task<PushNotificationResponse> GetNotificationDataAsync()
    {
        PushNotificationResponse data = null;

        // Any exception is logged as a warning and swallowed, leaving data null so the caller
        // falls back to the default interval.
        try
        {
            data = await _apiHelper.GetNotificationDataAsync(_settings.LaunchNumber);
        }
        catch (Exception ex)
        {
            Log.Warning(ex);
        }

        return data;
    }
}
