/*
 * Turns a backup frequency into its time interval and into translated display text.
 */
using System;
using Common.Infrastructure.Common.Extensions;
using Common.Localizer.Helpers;
using Luminar.DAM.Infrastructure.Enums;

namespace Luminar.DAM.Infrastructure.Helpers;

public static class BackupFrequencyEnumHelper
{
	public static TimeSpan GetBackupInterval(BackupFrequencyEnum backupFrequency)
	{
		// OncePerSession, like any value without a case, maps to a zero interval.
		return TimeSpan.FromMinutes(backupFrequency switch
		{
			BackupFrequencyEnum.Rarely => 60, 
			BackupFrequencyEnum.Normal => 20, 
			BackupFrequencyEnum.Often => 5, 
			_ => 0, 
		});
	}

	public static string GetTitle(BackupFrequencyEnum backupFrequency)
	{
		// OncePerSession gets a readable phrase, and other values get their member name, such as
		// Rarely; either is then passed through Translate.
		string value = ((backupFrequency == BackupFrequencyEnum.OncePerSession) ? "Once per session" : backupFrequency.ToString());
		return value.Translate();
	}

	public static string GetDescription(BackupFrequencyEnum backupFrequency)
	{
		return backupFrequency.GetDescription().Translate();
	}
}
