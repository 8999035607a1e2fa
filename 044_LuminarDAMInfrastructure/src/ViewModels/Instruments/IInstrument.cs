/*
 * Contract for an editing tool's view model. It covers whether the tool is paid and accessible,
 * its collapse and expand state with an event when the animation ends, and its filter type and
 * icon color. It also holds commands to use or delete the tool and to open its link, plus favorite
 * handling with a change event.
 */
using System;
using System.ComponentModel;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Interfaces.Instruments;
using Common.Infrastructure.Logics.Special;
using Prism.Commands;

namespace Luminar.DAM.Infrastructure.ViewModels.Instruments;

public interface IInstrument : INotifyPropertyChanged, ICollapsible
{
    string DebugDisplay { get; }

    bool IsPaidTool { get; set; }

    bool IsAccessible { get; }

    bool IsCollapsed { get; }

    /// <summary>
    /// True while the tool's panel is expanding; AnimationFinished is raised when it ends.
    /// </summary>
    bool IsExpandInProgress { get; }

    event Action AnimationFinished;

    FilterType FilterType { get; }

    string IconColor { get; set; }

    string GroupIdentifier { get; set; }

    DelegateCommand<bool?> IsUseCommand { get; }

    DelegateCommand DeleteCommand { get; }
    DelegateCommand OpenLinkCommand { get; }

    void SetDefaults();

    event Action<FilterType, bool> FavoritesChanged;
    void SetIsFavorite(bool isFavorite);

    void RaiseIconColorChanged();

    void SendAnalyticsEvent(AnalyticsEventsEnum analyticsEvent);
}
