/*
 * Drives the trim step of a panorama flow, in which a video is loaded, a trim window is picked,
 * and object rectangles are marked on frames. InitTrimAsync reads the video through a
 * VideoFrameCaptureHelper, sets the trim window and builds a thumbnail strip, then FillFramesAsync
 * captures thumbnails outward from the visible centre. The TrimStart and TrimEnd setters keep the
 * window between 2 and 30 seconds by moving the other bound. Zoom commands rebuild the strip at
 * once but refill it only after a 350 ms debounce. Object rectangles are converted from
 * player-control coordinates to video pixels and flagged when outside the trim window.
 */
using System.Collections.ObjectModel;
using Common.ImageProcessing.Extensions;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.Common.Errors;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Logics.Loggers;
using Common.Web.Interfaces;
using Luminar5.UI.Models;
using Luminar.DAM.Core.Interfaces;
using Luminar.UI.Interfaces;
using Luminar.UI.Models;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;

namespace Luminar5.UI.ViewModels.RightPanel.Library.Panorama
{
    public class PanoramaTrimViewModel : PanoramaNavigationViewModel
    {
        private readonly IExtensionsManager _extensionsManager;
        /// <summary>
        /// Zoom step per click: each zoom in or out moves the requested strip scale by a quarter,
        /// and the scale never drops below 1.
        /// </summary>
        private const double ScaleDivision = 0.25;

        public ObservableCollection<VideoStripFrameViewModel> Frames { get; } = new ObservableCollection<VideoStripFrameViewModel>();

        public PanoramaMediaPlayerViewModel MediaPlayerViewModel { get; } = new PanoramaMediaPlayerViewModel();
        
        #region Object selection
        
        public ObservableCollection<SelectedPanoramaObject> SelectedObjects { get; } = new ObservableCollection<SelectedPanoramaObject>();
        public event Action ResetObjectSelection;
        public event Action<Point, Size> SetSavedPosition;
        public bool IsExtensionAvailable => _extensionsManager.IsPanoramaInstalled;

        private SelectedPanoramaObject _selectedPanoramaObject;

        private bool _isStripLoaded;

        private string _selectedVideo;

        /// <summary>
        /// _scale is the zoom the strip has committed to, while _requestedScale follows clicks at
        /// once; RequestZoomActionAsync copies the second into the first once clicks stop.
        /// </summary>
        private double _scale = 1;
        private double _requestedScale = 1;
        private double _stripWidth;
        private double _stripHeight;
        private Thickness _stripPadding;
        private bool _isObjectSelectionVisible;
        private Size _scaledSelectionSize;
        private double _selectionX;
        private double _selectionY;

        private bool _isObjectComposition;
        private DelegateCommand _onObjectComposition;
        private DelegateCommand _offObjectComposition;

        public PanoramaTrimViewModel(IPanoramaNavigationService navigationService, IPanoramaComposerStorage panoramaComposerStorage, 
            IExtensionsManager extensionsManager) : base(navigationService, panoramaComposerStorage)
        {
            _extensionsManager = extensionsManager;
            ZoomInCommand = new DelegateCommand(ZoomInCommandExecute);
            ZoomOutCommand = new DelegateCommand(ZoomOutCommandExecute);
            ScrollCommand = new DelegateCommand<ScrollChangedEventArgs>(ScrollCommandExecute);
            ResetSelectionCommand = new DelegateCommand(ResetSelectionCommandExecute);
            SelectObjectCommand = new DelegateCommand<SelectedPanoramaObject>(SelectObjectCommandExecute);
            // Lets GoNext become enabled as soon as the extension is installed, without navigating
            // away and back.
            _extensionsManager.PanoramaInstalled += OnPanoramaInstalled;

            // Starting playback clears the current object selection, so the overlay never stays on
            // a frame that is no longer shown.
            MediaPlayerViewModel.PlayingStarted += OnPlayingStarted;
        }

        public DelegateCommand ZoomInCommand { get; }
        public DelegateCommand ZoomOutCommand { get; }
        
        public DelegateCommand ResetSelectionCommand { get; }

        public DelegateCommand<SelectedPanoramaObject> SelectObjectCommand { get; }

        public Action<bool> ErrorAppearedCommand => OnErrorAppeared;

        /// <summary>
        /// Shares the PlayingStarted handler, so skipping drops the selection the same way playback
        /// does.
        /// </summary>
        public Action SkipCommand => OnPlayingStarted;

        public DelegateCommand<ScrollChangedEventArgs> ScrollCommand { get; }
        
        public SelectedPanoramaObject SelectedPanoramaObject
        {
            get => _selectedPanoramaObject;
            set
            {
                // UpdateSelectedObject runs before the field changes, so the object being replaced
                // gets the current selection rectangle written into it first.
                if (!ReferenceEquals(_selectedPanoramaObject, value))
                    UpdateSelectedObject();
                
                SetProperty(ref _selectedPanoramaObject, value);
            }
        }

        public double VideoStripWidth
        {
            get => _stripWidth;
            set => SetProperty(ref _stripWidth, value);
        }

        public double VideoStripHeight
        { 
            get => _stripHeight;
            set => SetProperty(ref _stripHeight, value);
        }

        public Thickness VideoStripPadding
        {
            get => _stripPadding;
            set => SetProperty(ref _stripPadding, value);
        }
        
        /// <summary>
        /// Bounds enforced by the trim setters: the window end minus start stays between these two
        /// spans.
        /// </summary>
        private readonly TimeSpan _maxSelectionRange = TimeSpan.FromSeconds(30);
        private readonly TimeSpan _minSelectionRange = TimeSpan.FromSeconds(2);
        
        public bool _isTrimVisible;
        private TimeSpan _trimStart;
        private TimeSpan _trimEnd;
        private Size _videoDimensions;
        private double _horizontalOffset;
        /// <summary>
        /// Token for the latest zoom-triggered fill; a new zoom cancels the previous fill before
        /// starting its own.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// Set anew for each loaded video and cleared by Clean; FillFramesAsync checks it for null
        /// on every pass, so clearing it stops a running fill.
        /// </summary>
        private VideoFrameCaptureHelper _videoCaptureHelper;

        public bool IsTrimVisible
        {
            get => _isTrimVisible;
            set => SetProperty(ref _isTrimVisible, value);
        }

        public TimeSpan TrimStart
        { 
            get => _trimStart;
            set
            {
                // Keeps the start at least the minimum span before the end of the video, leaving
                // room for a two-second window.
                if (value > MediaPlayerViewModel.Duration - _minSelectionRange)
                    value = MediaPlayerViewModel.Duration - _minSelectionRange;
                SetProperty(ref _trimStart, value);
                OnTrimStartChanged(value);
            }
        }

        public TimeSpan TrimEnd
        { 
            get => _trimEnd;
            set
            {
                // A value of at least 2 s here means OnTrimEndChanged's value minus 2 s can never
                // go below zero.
                if (value < _minSelectionRange)
                    value = _minSelectionRange;
                SetProperty(ref _trimEnd, value);
                OnTrimEndChanged(value);
            }
        }
        
        public string SelectedVideo
        { 
            get => _selectedVideo;
            set => SetProperty(ref _selectedVideo, value);
        }
        
        public bool IsObjectSelectionVisible 
        { 
            get => _isObjectSelectionVisible;
            set => SetProperty(ref _isObjectSelectionVisible, value);
        }

        public Size ScaledSelectionSize
        { 
            get => _scaledSelectionSize;
            set => SetProperty(ref _scaledSelectionSize, value);
        }

        public bool IsObjectComposition
        {
            get => _isObjectComposition;
            set => SetProperty(ref _isObjectComposition, value);
        }

        public double SelectionX
        { 
            get => _selectionX;
            set => SetProperty(ref _selectionX, value);
        }
        
        public double SelectionY
        { 
            get => _selectionY;
            set => SetProperty(ref _selectionY, value);
        }

        public int StartFrame { get; private set; }
        public int EndFrame { get; private set; }

        /// <summary>
        /// Usable strip width without padding, e.g. 820 wide with 10 padding each side gives 800.
        /// </summary>
        public double VideoStripActualWidth => VideoStripWidth - VideoStripPadding.Left - VideoStripPadding.Right;
        public DelegateCommand OnObjectCompositionCommand => _onObjectComposition ??= new DelegateCommand(OnObjectCompositionExecute);
        public DelegateCommand OffObjectCompositionCommand => _offObjectComposition ??= new DelegateCommand(OffObjectCompositionExecute);
        
        /// <summary>
        /// Callbacks that the view assigns to animate composition mode on or off;
        /// QuickOffObjectComposition is used when a video is reloaded.
        /// </summary>
        public Action OnObjectComposition;
        public Action OffObjectComposition;
        public Action QuickOffObjectComposition;

        #endregion

        public override async Task OnNavigatedTo(NavigationMode mode, object parameter = null)
        {
            Title = "Trim View";
            // Raised on every visit because the extension may have been installed while this view
            // was not shown.
            RaisePropertyChanged(nameof(IsExtensionAvailable));
            // Only a fresh navigation reloads the video; going back to this view keeps the strip,
            // trim window and objects.
            if (mode == NavigationMode.New)
            {
                Clean();
                SelectedVideo = parameter as string;
                await InitTrimAsync();
            }
        }

        public void OnErrorAppeared(bool handled)
        {
            // The reload is not awaited because this runs as a plain callback.
            if (handled)
                InitTrimAsync().DontAwait();
            else
                OnCancel();
        }

        public override void CleanData()
        {
            Clean();
            base.CleanData();
        }

        protected override bool GoNextCommandCanExecute()
        {
            // Besides the base rules, moving on needs the panorama extension installed.
            return base.GoNextCommandCanExecute() && IsExtensionAvailable;
        }

        protected override void GoNextCommandExecute()
        {
            // Converts the trim times to frame indices for the next step; both become 0 if no
            // video helper is set.
            StartFrame = _videoCaptureHelper?.GetFrameIndexByTimeSpan(TrimStart) ?? 0;
            EndFrame = _videoCaptureHelper?.GetFrameIndexByTimeSpan(TrimEnd) ?? 0;
            _navigationService.Navigate(PanoramaViews.Projection, SelectedVideo);
        }

        private void OnTrimStartChanged(TimeSpan value)
        {
            if (TrimEnd - value > _maxSelectionRange)
            {
                // Writes the backing field directly with the TrimEnd name, so TrimEnd's setter and
                // its clamping are not run again. E.g. start 10 s with end 45 s is 35 s apart, so
                // end becomes 40 s; start 44 s gives a 1 s window, so end becomes 46 s.
                SetProperty(ref _trimEnd, value + _maxSelectionRange, nameof(TrimEnd));
            }
            else if (TrimEnd - value < _minSelectionRange)
            {
                SetProperty(ref _trimEnd, value + _minSelectionRange, nameof(TrimEnd));
            }

            // During loading the strip is not ready yet, so the player position is left as
            // InitTrimAsync sets it.
            if (_isStripLoaded)
                MediaPlayerViewModel.CurrentPosition = value;
            
            // Objects are re-flagged after each trim change, so their outside-of-range marks
            // follow the new window.
            UpdateObjectsSelectionRange();
        }

        private void OnTrimEndChanged(TimeSpan value)
        {
            if (value - TrimStart > _maxSelectionRange)
            {
                // Mirrors OnTrimStartChanged: end 40 s with start 5 s is 35 s apart, so start
                // becomes 10 s; end 5 s with start 4 s gives 1 s, so start becomes 3 s.
                SetProperty(ref _trimStart, value - _maxSelectionRange, nameof(TrimStart));
            }
            else if (value - TrimStart < _minSelectionRange)
            {
                SetProperty(ref _trimStart, value - _minSelectionRange, nameof(TrimStart));
            }
            
            if (_isStripLoaded)
                MediaPlayerViewModel.CurrentPosition = value;
            
            UpdateObjectsSelectionRange();
        }

        private async Task InitTrimAsync()
        {
            QuickOffObjectComposition?.Invoke();
            IsObjectComposition = false;
            IsObjectSelectionVisible = false;
            try
            {
                _isStripLoaded = false;
                // Each load starts unzoomed, with both the committed and the requested scale
                // reset.
                _scale = _requestedScale = 1;
                _videoCaptureHelper = new VideoFrameCaptureHelper();
                
                Frames.Clear();
                SelectedObjects.Clear();

                MediaPlayerViewModel.VideoSource = SelectedVideo;
                MediaPlayerViewModel.IsPlaying = false;
                // The capture must finish before dimensions and duration can be read from the
                // helper.
                await _videoCaptureHelper.CaptureAsync(SelectedVideo);
                
                _videoDimensions = _videoCaptureHelper.GetVideoDimensions();

                var duration = _videoCaptureHelper.GetVideoDuration();
                MediaPlayerViewModel.Duration = duration;
                // TrimEnd is set before TrimStart. A 12 s video gives end 12 s and then start 0; a
                // 60 s video gives end 30 s and start 0, which is exactly 30 s apart and so is
                // left as is.
                TrimEnd = duration < _maxSelectionRange ? duration : _maxSelectionRange;
                // A zero-length video leaves the player at its current position; otherwise it is
                // moved one tick past zero.
                if (duration != TimeSpan.Zero)
                    MediaPlayerViewModel.CurrentPosition = TimeSpan.FromTicks(1);

                TrimStart = TimeSpan.Zero;
                // Builds placeholder frames first so the strip can show stub previews while real
                // thumbnails are captured.
                GenerateFrames(_scale);

                IsTrimVisible = true;
                // This first fill uses an uncancellable token, so a zoom started during loading
                // cannot cancel it.
                await FillFramesAsync(CancellationToken.None);

                // From here on, trim changes also move the player and zoom commands are allowed.
                _isStripLoaded = true;
                ResetObjectSelection?.Invoke();
            }
            catch (Exception e)
            {
                // Errors are logged and swallowed; if capture fails early the strip stays hidden
                // and empty.
                Log.Error(e);
            }
        }

        private void OnPlayingStarted()
        {
            IsObjectSelectionVisible = false;

            if (SelectedPanoramaObject != null)
            {
                SelectedPanoramaObject.IsSelected = false;
                SelectedPanoramaObject = null;
                ResetObjectSelection?.Invoke();
            }
        }

        private int GetFrameCount(double width)
        {
            // Thumbnail size comes from fitting the video height to the strip height. E.g. strip
            // 60 high and video 1920x1080 give a 106.67 wide thumbnail. An 800 wide strip gives
            // 7.5 + 0.5 = 8 frames, and 900 gives 8.94, which rounds to 9.
            var stripedItemScale = VideoStripHeight / _videoDimensions.Height;
            return (int)Math.Round(width / (_videoDimensions.Width * stripedItemScale) + 0.5, MidpointRounding.AwayFromZero);
        }

        private bool GenerateFrames(double scale)
        {
            var frameCount = GetFrameCount(VideoStripActualWidth * scale);

            // When zoomed in, the strip is not rebuilt once it would need as many frames as the
            // helper can supply as distinct frames; the caller then skips the zoom.
            if (scale > 1 && _videoCaptureHelper.GetMaxAvailableUnqieFrames() <= frameCount)
                return false;

            var timestamps = _videoCaptureHelper.SpreadTimestamps(frameCount);
            Frames.Clear();

            // Width uses the unzoomed frame count, so thumbnails keep their size and the strip
            // grows with scale. E.g. at 800 wide and scale 1.5, 12 frames are made, each 800 / 8 =
            // 100 wide, for 1200 in total.
            var frameWidth = VideoStripActualWidth / GetFrameCount(VideoStripActualWidth);
            var frames = timestamps.Select(ts => new VideoStripFrameViewModel()
            {
                StubPreview = _videoCaptureHelper.GetNearestCachedFrame(ts),
                Width = frameWidth,
                Timestamp = ts
            });
            Frames.AddRange(frames);
            return true;
        }

        private async Task FillFramesAsync(CancellationToken cancellationToken)
        {
            var stripedItemScale = VideoStripHeight / _videoDimensions.Height;
            var frameSize = new Size(_videoDimensions.Width * stripedItemScale, _videoDimensions.Height * stripedItemScale);
            // Nothing is filled when the strip is empty or Clean has dropped the helper.
            if (Frames.Count == 0 || _videoCaptureHelper == null)
                return;

            var centralVisibleFrameIndex = GetCentralVisibleFrameIndex();
            var firstVisibleFrameIndex = GetFirstVisibleFrameIndex();
            var lastVisibleFrameIndex = GetLastVisibleFrameIndex();

            // First batch: the centre, both visible edges and the two midpoints, so the visible
            // area gets spread-out thumbnails first. Indices may repeat on a short strip.
            var batch = new List<VideoStripFrameViewModel>(7)
            {
                Frames[centralVisibleFrameIndex],
                Frames[firstVisibleFrameIndex],
                Frames[(firstVisibleFrameIndex + centralVisibleFrameIndex)/2],
                Frames[(lastVisibleFrameIndex + centralVisibleFrameIndex)/2],
                Frames[lastVisibleFrameIndex]
            };

            var offset = 0;
            while (!cancellationToken.IsCancellationRequested && _videoCaptureHelper != null)
            {
                var left = centralVisibleFrameIndex - offset;
                var right = centralVisibleFrameIndex + offset;

                // Each pass after the first widens one step to each side of the centre, queuing
                // only frames that still have no image.
                if (offset > 0)
                {
                    if (right < Frames.Count && Frames[right].Image == null)
                    {
                        batch.Add(Frames[right]);
                    }
                    if (left >= 0 && Frames[left].Image == null)
                    {
                        batch.Add(Frames[left]);
                    }
                }

                // The first batch is sent at once; later ones go out when at least six frames are
                // queued or both ends have been reached.
                if (offset == 0 || batch.Count >= 6 || left <= 0 && right >= Frames.Count)
                {
                    var timestamps = batch.Where(s => s.Image == null).Select(s => s.Timestamp).ToArray();
                    if (timestamps.Length != 0 && _videoCaptureHelper != null)
                    {
                        var images = await _videoCaptureHelper.GetVideoFrames(timestamps, frameSize);

                        foreach (var targetItem in batch)
                        {
                            // Each queued frame takes the image whose key matches its timestamp,
                            // or the default value when none is returned.
                            targetItem.Image = images.FirstOrDefault(t => t.Key == targetItem.Timestamp).Value;
                        }
                        
                        if (offset == 0 && _videoCaptureHelper != null)
                        {
                            // After the first capture, frames with neither an image nor a stub are
                            // given the nearest cached frame as a placeholder.
                            foreach (var f in Frames.Where(f => f.Image == null && f.StubPreview == null))
                            {
                                f.StubPreview = _videoCaptureHelper.GetNearestCachedFrame(f.Timestamp);
                            }
                        }
                    }
                    batch.Clear();
                }

                // Ends once the window has passed both ends of the strip.
                if (left < 0 && right >= Frames.Count)
                    break;

                var centralVisibleFrame = GetCentralVisibleFrameIndex(); 
                // If scrolling moved the visible centre more than six frames past the current
                // window, the fill restarts from the new centre. E.g. centre 20 at offset 3 covers
                // 17 to 23, and a new centre of 30 triggers a restart.
                if (centralVisibleFrame < left - 6 ||
                    centralVisibleFrame > right + 6)
                {
                    await FillFramesAsync(cancellationToken);
                    break;
                }

                offset++;
            }
        }

        private int GetCentralVisibleFrameIndex()
        {
            // Index under the middle of the viewport, found by dividing pixels by the shared frame
            // width and clamping to the last frame. All three index helpers read Frames[0], so
            // they need a non-empty strip.
            return Math.Min((int)((VideoStripActualWidth / 2 + _horizontalOffset) / Frames[0].Width), Frames.Count - 1);
        }
        
        private int GetFirstVisibleFrameIndex()
        {
            return Math.Min((int)(_horizontalOffset / Frames[0].Width), Frames.Count - 1);
        }

        private int GetLastVisibleFrameIndex()
        {
            return Math.Min((int)((VideoStripActualWidth + _horizontalOffset) / Frames[0].Width), Frames.Count - 1);
        }

        /// <summary>
        /// Only the offset is stored; FillFramesAsync reads it to aim capture at what is now
        /// visible.
        /// </summary>
        private void ScrollCommandExecute(ScrollChangedEventArgs args)
        {
            _horizontalOffset = args.HorizontalOffset;
        }

        private bool SelectionStartCommandCanExecute()
        {
            // A new selection can start only in composition mode while no selection rectangle is
            // shown.
            return !IsObjectSelectionVisible && IsObjectComposition;
        }

        private async void ZoomInCommandExecute()
        {
            try
            {
                // Builds on the requested scale, not the committed one, so fast repeated clicks
                // add up.
                var newScale = _requestedScale + ScaleDivision;
                // The strip is rebuilt at once with placeholders. Thumbnails are captured only if
                // this click is still the latest after the debounce, and a previous fill is
                // cancelled first.
                if (_isStripLoaded && _scale != newScale && GenerateFrames(newScale))
                {
                    if (await RequestZoomActionAsync(ScaleDivision))
                    {
                        _cancellationTokenSource?.Cancel();
                        _cancellationTokenSource = new CancellationTokenSource();
                        await FillFramesAsync(_cancellationTokenSource.Token);
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
        }

        private async void ZoomOutCommandExecute()
        {
            try
            {
                // Zooming out stops at scale 1, and no action is taken when the strip is already
                // there.
                var norm = Math.Max(_requestedScale - ScaleDivision, 1);
                if (_isStripLoaded && _scale != norm && GenerateFrames(norm))
                {
                    if (await RequestZoomActionAsync(-ScaleDivision))
                    {
                        _cancellationTokenSource?.Cancel();
                        _cancellationTokenSource = new CancellationTokenSource();
                        await FillFramesAsync(_cancellationTokenSource.Token);
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
        }

        protected override void OnCancel()
        {
            // Resets the player and the object selection before the base view's own cancel
            // handling.
            MediaPlayerViewModel.CurrentPosition = TimeSpan.Zero;
            MediaPlayerViewModel.VideoSource = null;
            IsObjectComposition = false;
            IsObjectSelectionVisible = false;
            SelectedPanoramaObject = null;
            base.OnCancel();
        }

        private async Task<bool> RequestZoomActionAsync(double change)
        {
            // Debounce: records the new request, waits 350 ms, and accepts only if no later click
            // changed it and it differs from the committed scale. E.g. two clicks from 1 request
            // 1.25 then 1.5; the first wait sees 1.5 and returns false, and the second commits
            // 1.5.
            _requestedScale = Math.Max(_requestedScale + change, 1);
            var requestedScale = _requestedScale;
            await Task.Delay(350);
            if (requestedScale != _requestedScale || _requestedScale == _scale)
                return false;
            _scale = _requestedScale;
            return true;
        }

        private DelegateCommand _addObjectCommand;

        public DelegateCommand AddObject => _addObjectCommand ??= new DelegateCommand(AddObjectCommandExecute);

        private void AddObjectCommandExecute()
        {
            IsObjectSelectionVisible = true;
            ResetSelectionCommandExecute();
            AddSelectedObject();
        }

        private DelegateCommand _removeSelectedObjectsCommand;

        public DelegateCommand RemoveSelectedObjects => _removeSelectedObjectsCommand ??= new DelegateCommand(RemoveSelectedObjectsCommandExecute);

        private void RemoveSelectedObjectsCommandExecute()
        {
            // A snapshot is taken because removing items from the collection while enumerating it
            // would throw.
            foreach (var obj in SelectedObjects.Where(i => i.IsSelected).ToArray())
            {
                SelectedObjects.Remove(obj);
            }
        }

        private DelegateCommand _selectionStartCommand;

        public DelegateCommand SelectionStartCommand => _selectionStartCommand ??= new DelegateCommand(SelectionStartCommandExecute, SelectionStartCommandCanExecute);

        private void SelectionStartCommandExecute()
        {
            IsObjectSelectionVisible = true;
        }

        private DelegateCommand _selectionCompleteCommand;

        public DelegateCommand SelectionCompleteCommand => _selectionCompleteCommand ??= new DelegateCommand(SelectionCompleteCommandExecute);

        private void SelectionCompleteCommandExecute()
        {
            AddSelectedObject();
        }

        protected void OffObjectCompositionExecute()
        {
            IsObjectSelectionVisible = false;
            ResetObjectSelection?.Invoke();
            OffObjectComposition?.Invoke();
        }

        private void OnObjectCompositionExecute()
        {
            OnObjectComposition?.Invoke();
        }

        private void Clean()
        {
            // Dropping the helper stops any running fill loop, and cancelling the token stops
            // zoom-triggered fills. The trim times and frames are left for the next load to
            // overwrite.
            _videoCaptureHelper = null;
            _cancellationTokenSource?.Cancel();
            _cancellationTokenSource = null;
            IsObjectSelectionVisible = false;

            if (SelectedPanoramaObject != null)
            {
                SelectedPanoramaObject.IsSelected = false;
                SelectedPanoramaObject = null;
            }

            IsTrimVisible = false;
        }

        private void AddSelectedObject()
        {
            // The frame under the player's current position is used, or 0 if no video helper is
            // set.
            var frameIndex = _videoCaptureHelper?.GetFrameIndexByTimeSpan(MediaPlayerViewModel.CurrentPosition) ?? 0;
            var scaledSelection = new Rect(new Point(SelectionX, SelectionY), ScaledSelectionSize);
            var selection = GetOriginalSelection(scaledSelection);
            
            var newObject = new SelectedPanoramaObject(frameIndex, selection, scaledSelection)
            {
                Timestamp = MediaPlayerViewModel.CurrentPosition.TotalMilliseconds
            };
            // The new object is flagged against the trim window before it is added.
            SetIsObjectInSelectedRange(newObject);

            SelectedPanoramaObject = newObject;
            // One object per frame index: a new rectangle on a frame that already has one replaces
            // it in the same list position.
            var selectedObject = SelectedObjects.FirstOrDefault(x => x.FrameIndex == newObject.FrameIndex);
            if (selectedObject != null)
            {
                var index = SelectedObjects.IndexOf(selectedObject);
                SelectedObjects[index] = SelectedPanoramaObject;
            }
            else
            {
                SelectedObjects.Add(SelectedPanoramaObject);
            }
        }

        /// <summary>
        /// Writes the current on-screen selection rectangle, in both scaled and video-pixel form,
        /// into the still-selected object.
        /// </summary>
        private void UpdateSelectedObject()
        {
            var scaledSelection = new Rect(new Point(SelectionX, SelectionY), ScaledSelectionSize);
            var selection = GetOriginalSelection(scaledSelection);
            
            if (SelectedPanoramaObject != null)
            {
                SelectedPanoramaObject.ScaledRoi = scaledSelection;
                SelectedPanoramaObject.OriginalRoi = selection;
            }
        }

        private void SetIsObjectInSelectedRange(SelectedPanoramaObject selectedObject)
        {
            // Allows half a millisecond either side, so a timestamp of 1999.6 ms with TrimStart at
            // 2000 ms still counts as inside.
            if (selectedObject.Timestamp.CompareTo(TrimStart.TotalMilliseconds - 0.5) < 0 ||
                selectedObject.Timestamp.CompareTo(TrimEnd.TotalMilliseconds + 0.5) > 0)
                selectedObject.IsOutsideOfSelectedRange = true;
            else
                selectedObject.IsOutsideOfSelectedRange = false;
        }

        private void UpdateObjectsSelectionRange()
        {
            foreach (var selectedPanoramaObject in SelectedObjects)
            {
                SetIsObjectInSelectedRange(selectedPanoramaObject);
            }
        }

        private IntRect GetOriginalSelection(Rect selection)
        {
            // Scales from the player control's size to video pixels, truncating each value. E.g. a
            // 1920x1080 video shown at 960x540 doubles everything, so a rectangle at (10.7, 20)
            // sized 100.4x50 becomes (21, 40) sized 200x100.
            var scaleX = _videoDimensions.Width / MediaPlayerViewModel.MediaControlSize.Width;
            var scaleY = _videoDimensions.Height / MediaPlayerViewModel.MediaControlSize.Height;
      
            var origin = new IntPoint((int)(selection.X * scaleX), (int)(selection.Y * scaleY));
            var originalSelectionSize = new IntSize((int)(selection.Width * scaleX), (int)(selection.Height * scaleY));
            return new IntRect(origin, originalSelectionSize);
        }

        private void SelectObjectCommandExecute(SelectedPanoramaObject selectedObject)
        {
            // A null argument hides the selection overlay. Otherwise playback pauses, the view
            // restores the object's rectangle, and the player seeks to the object's timestamp.
            IsObjectSelectionVisible = selectedObject != null;
            if (selectedObject != null)
            {
                MediaPlayerViewModel.IsPlaying = false;
                SetSavedPosition?.Invoke(selectedObject.ScaledRoi.TopLeft, selectedObject.ScaledRoi.Size);
                MediaPlayerViewModel.CurrentPosition = TimeSpan.FromMilliseconds(selectedObject.Timestamp);
            }
        }

        private DelegateCommand<KeyEventArgs> _selectAllCommand;
        public DelegateCommand<KeyEventArgs> SelectAllCommand =>
            _selectAllCommand ??= new DelegateCommand<KeyEventArgs>(SelectAllCommandExecute);
        
        private void SelectAllCommandExecute(KeyEventArgs e)
        {
            // Ctrl+A marks every object as selected, but only in composition mode.
            if (e.Key == Key.A && (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)))
            {
                if (IsObjectComposition)
                    SelectedObjects.ForEachNullSafe(x => x.IsSelected = true);
            }
        }

        private void ResetSelectionCommandExecute()
        {
            if (SelectedPanoramaObject != null)
            {
                // The overlay is hidden only in composition mode; the selected object is cleared
                // either way.
                if (IsObjectComposition)
                {
                    IsObjectSelectionVisible = false;
                }

                SelectedPanoramaObject = null;
                ResetObjectSelection?.Invoke();
            }
        }
        
        private void OnPanoramaInstalled()
        {
            // GoNextCommandCanExecute depends on IsExtensionAvailable, so both the binding and the
            // command state are refreshed.
            RaisePropertyChanged(nameof(IsExtensionAvailable));
            GoNextCommand.RaiseCanExecuteChanged();
        }
    }
}
