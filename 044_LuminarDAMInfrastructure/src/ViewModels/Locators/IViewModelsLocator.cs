using System;
using System.ComponentModel;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Interfaces.ViewModels;
using Luminar.DAM.Infrastructure.ViewModels.Instruments;

namespace Luminar.DAM.Infrastructure.ViewModels.Locators;

/// <summary>
/// Looks up view models for screens and editing tools.
/// </summary>
public interface IViewModelsLocator
{
	/// <summary>
	/// Raised when a develop view model is created, for subscribers that need it.
	/// </summary>
	event Action<IDevelopViewModel> DevelopCreated;
	IInstrument GetInstrumentViewModel(FilterType instrumentType);
	/// <summary>
	/// Expected to run before the getters return anything populated.
	/// </summary>
	void InitViewModels();
	INotifyPropertyChanged GetGalleryViewModel();
	INotifyPropertyChanged GetEraseViewModel();
	INotifyPropertyChanged GetCloneStampViewModel();
	INotifyPropertyChanged GetGenerativeEraseViewModel();
	INotifyPropertyChanged GetGenerativeSwapViewModel();
	INotifyPropertyChanged GetGenerativeExpandViewModel();
	INotifyPropertyChanged GetMembershipPageViewModel();
	INotifyPropertyChanged GetReferralPageViewModel();
	/// <summary>
	/// The extensions shop page, made anew each time it is opened.
	/// </summary>
	INotifyPropertyChanged GetExtensionsShopViewModel();
	INotifyPropertyChanged GetOrderPrintsViewModel();
	INotifyPropertyChanged GetVideoViewModel();
	/// <summary>
	/// The guided tutorials' page and the learning page, one each.
	/// </summary>
	INotifyPropertyChanged GetGuidedTutorialsViewModel();
	INotifyPropertyChanged GetEducationViewModel();
}
