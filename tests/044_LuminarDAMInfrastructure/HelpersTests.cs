/*
 * Checks lookup helpers of the infrastructure layer. It covers the backup intervals and texts that
 * BackupFrequencyEnumHelper gives for each frequency, and the value and description pairs that
 * EnumDescriptionHelper lists in order. It also covers how IsSet treats FilterTypeEnum, whose
 * header filters are single bits and whose other members are plain sequential numbers.
 */
using System;
using System.Collections.Generic;
using Luminar.DAM.Infrastructure.Enums;
using Luminar.DAM.Infrastructure.Enums.Import;
using Luminar.DAM.Infrastructure.Extensions;
using Luminar.DAM.Infrastructure.Helpers;
using Xunit;

namespace Tests.LuminarDAMInfrastructure
{
    public class HelpersTests
    {
        [Fact]
        public void BackupFrequency_GivesIntervals_AndNoneForOncePerSession()
        {
            // Normal maps to a 20-minute interval.
            Assert.Equal(TimeSpan.FromMinutes(20), BackupFrequencyEnumHelper.GetBackupInterval(BackupFrequencyEnum.Normal));
            // Once per session has no interval: a zero TimeSpan rather than a time between
            // backups.
            Assert.Equal(TimeSpan.Zero, BackupFrequencyEnumHelper.GetBackupInterval(BackupFrequencyEnum.OncePerSession));

            Assert.Equal("Once per session", BackupFrequencyEnumHelper.GetTitle(BackupFrequencyEnum.OncePerSession));
            Assert.Equal("Often", BackupFrequencyEnumHelper.GetTitle(BackupFrequencyEnum.Often));
            // The description shows the length, 60 minutes for Rarely, while titles such as
            // "Often" give words.
            Assert.Equal("Once per 60m", BackupFrequencyEnumHelper.GetDescription(BackupFrequencyEnum.Rarely));
        }

        [Fact]
        public void EnumDescriptionHelper_PairsEachValueWithItsDescription_InOrder()
        {
            // Every member of the enum must appear, paired with its readable description, such as
            // "Year/Month/Day".
            var items = EnumDescriptionHelper<OrganizeFoldersType>.ToObservable();

            Assert.Equal(new[]
            {
                KeyValuePair.Create(OrganizeFoldersType.IntoOneFolder, "Into One Folder"),
                KeyValuePair.Create(OrganizeFoldersType.KeepExistingFileStructure, "Keep Existing File Structure"),
                KeyValuePair.Create(OrganizeFoldersType.YearMonthDay, "Year/Month/Day"),
                KeyValuePair.Create(OrganizeFoldersType.YearMonth, "Year/Month")
            }, items);
        }

        [Fact]
        public void IsSet_MatchesTheHeaderFiltersBits_TheSequentialMembersByValue_AndNeverNone()
        {
            // A combined value matches a filter whose bit it holds.
            Assert.True((FilterTypeEnum.FiveStarsFilter | FilterTypeEnum.ColorRedFilter).IsSet(FilterTypeEnum.ColorRedFilter));
            Assert.False(FilterTypeEnum.FiveStarsFilter.IsSet(FilterTypeEnum.ColorRedFilter));
            Assert.True(FilterTypeEnum.Rating.IsSet(FilterTypeEnum.Rating));
            // Flag (2) and AllPhotos (1) share no bit.
            Assert.False(FilterTypeEnum.Flag.IsSet(FilterTypeEnum.AllPhotos));
            // Values are sequential, not single bits: Rating (4) and CaptureDate (5) share a bit,
            // and Edit (3) is AllPhotos (1) | Flag (2).
            Assert.False(FilterTypeEnum.CaptureDate.IsSet(FilterTypeEnum.Rating));
            // Edit (3) holds Flag's bit yet does not match, so for these members IsSet compares
            // whole values, not bits.
            Assert.False(FilterTypeEnum.Edit.IsSet(FilterTypeEnum.Flag));
            // None matches nothing, even though every value contains its zero bits.
            Assert.False(FilterTypeEnum.Rating.IsSet(FilterTypeEnum.None));
        }
    }
}
