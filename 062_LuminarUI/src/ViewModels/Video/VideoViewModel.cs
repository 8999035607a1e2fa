/*
 * Holds the file path of the selected model for video playback, supplies its rotation angle
 * through the video helper, and handles a playback error by passing the path to the helper and
 * then navigating to the no-playback view.
 */
using Common.Core.Interfaces;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Interfaces.Managers;
using Common.MVVM;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Interfaces;

namespace Luminar.UI.ViewModels.Video
{
	public class VideoViewModel : ObservableItem, INavigateAware
	{
		private readonly IVideoFilesHelper _videoHelper;
		private readonly INavigationManager _navigationManager;
		private string _videoFilePath;
		public string VideoFilePath
		{
			get => _videoFilePath;
			set => SetProperty(ref _videoFilePath, value);
		}
		public VideoViewModel(MainContainer mainContainer, IVideoFilesHelper videoHelper, INavigationManager navigationManager)
		{
			// The path is read once, at construction. It is null when there is no selected model.
			VideoFilePath = mainContainer.SelectedModel?.GetImagePath();
			_videoHelper = videoHelper;
			_navigationManager = navigationManager;
		}
		public void OnNavigateTo(){}
		/// <summary>
		/// The explicit interface version ignores the document and calls the empty parameterless
		/// hook.
		/// </summary>
		void INavigateAware.OnNavigateTo(IImageDocument document) => OnNavigateTo();
		public void OnNavigateFrom(){}
		
		/// <summary>
		/// The helper is given the failing path first, and only then is navigation to the
		/// no-playback view started.
		/// </summary>
		public void HandleVideoPlaybackError()
		{
			_videoHelper.HandleVideoPlaybackError(VideoFilePath);			
			_navigationManager.NavigateToModuleAsync(NavigationToViewEnum.NoVideoPlaybackCapabilitiesView);
		}

		public int GetRotatedAngle() 
		{
			return _videoHelper.GetRotateAngle(VideoFilePath);
		}
	}
}
