/*
 * Tracks which gallery rows fall inside a detection band around the scroll viewport and notifies
 * rows through BroughtIntoView and BroughtOutOfView. SetRowsOffsets supplies the rows' top offsets
 * in ascending order, which the binary search requires. On each scroll, the band is the viewport
 * widened by half of GalleryHeight above and below. Only rows whose membership changed are
 * notified, and the first and last indices and the band edges are stored for the next comparison.
 * CalculateInitialRowVisibility replays the stored band, ResetOldRowsVisibility pushes the stored
 * range out of view, and exceptions in all three are swallowed.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using Luminar.DAM.Gallery.VIewModels;
using Prism.Commands;

namespace Luminar.DAM.Gallery.ViewModels
{
	public class GalleryRowsVisibilityViewModel
	{
		private Collection<GalleryImagesRowViewModel> _imagesRows;

		/// <summary>
		/// Entry i is the top of row i; indices derived from it address _imagesRows, so the row
		/// collection needs at least this many rows.
		/// </summary>
		private double[] _rowsOffsets;
		private double _galleryHeight;
		private double _detectableOffsetStart;
		private double _detectableOffsetEnd;
		private int _firstVisibleRowIndex;
		private int _lastVisibleRowIndex;

		private DelegateCommand<ScrollChangedEventArgs> _scrollChangedCommand;
		public DelegateCommand<ScrollChangedEventArgs> ScrollChangedCommand =>
			_scrollChangedCommand ?? (_scrollChangedCommand = new DelegateCommand<ScrollChangedEventArgs>(ScrollChangedCommandExecute));

		public double GalleryHeight
		{
			get => _galleryHeight;
			set
			{
				// Stored without notification; it is read at the next scroll to size the band.
				if (!_galleryHeight.Equals(value))
				{
					_galleryHeight = value;
				}
			}
		}

		public GalleryRowsVisibilityViewModel(Collection<GalleryImagesRowViewModel> imagesRows)
		{
			_imagesRows = imagesRows;
			// A value of -1 means no range has been shown yet.
			_firstVisibleRowIndex = -1;
			_lastVisibleRowIndex = -1;
		}

		public void SetRowsOffsets(double[] rowsOffsets)
		{
			_rowsOffsets = rowsOffsets;
		}

		public void ResetOldRowsVisibility()
		{
			try
			{

				if (CanResetOldRowsVisibility())
				{
					// The stored indices are kept, so a later scroll still compares against this
					// range.
					for (var rowIndex = _firstVisibleRowIndex; rowIndex <= _lastVisibleRowIndex; rowIndex++)
					{
						_imagesRows[rowIndex].BroughtOutOfView();
					}
				}
			}
			catch
			{ } // ignore
		}

		public void CalculateInitialRowVisibility(bool isForceUpdate = false)
		{
			try
			{
				if (CanCalculateInitialRowVisibility())
				{
					// Before any scroll the stored band is 0 to 0; with offsets [0, 300] this
					// selects only row 0.
					GetVisibleRowsRange(_rowsOffsets, _detectableOffsetStart, _detectableOffsetEnd, out var firstVisibleRowIndex, out var lastVisibleRowIndex);

					if (firstVisibleRowIndex >= 0 && lastVisibleRowIndex >= 0)
					{
						for (var rowIndex = firstVisibleRowIndex; rowIndex <= lastVisibleRowIndex; rowIndex++)
						{
							_imagesRows[rowIndex].BroughtIntoView(isForceUpdate);
						}
					}

					// Stored even when negative, which marks that nothing is visible.
					_firstVisibleRowIndex = firstVisibleRowIndex;
					_lastVisibleRowIndex = lastVisibleRowIndex;
				}
			}
			catch
			{ }
		}

		private void ScrollChangedCommandExecute(ScrollChangedEventArgs e)
		{
			if (_imagesRows == null || !_imagesRows.Any())
			{
				return;
			}

			if (_rowsOffsets == null || _rowsOffsets.Length == 0)
			{
				return;
			}

			try
			{
				var verticalOffset = e.VerticalOffset;
				var bottomportHeight = verticalOffset + e.ViewportHeight;
				// Example: VerticalOffset 1000, ViewportHeight 600 and GalleryHeight 800 give a
				// band from 600 to 2000.
				var detectableOffsetStart = verticalOffset - GalleryHeight / 2;
				var detectableOffsetEnd = bottomportHeight + GalleryHeight / 2;
				
				// If the band has not moved, nothing is recomputed.
				if (Math.Abs(detectableOffsetStart - _detectableOffsetStart) < double.Epsilon
					&& Math.Abs(detectableOffsetEnd - _detectableOffsetEnd) < double.Epsilon)
				{
	                return;
				}

				GetVisibleRowsRange(_rowsOffsets, detectableOffsetStart, detectableOffsetEnd, out var firstVisibleRowIndex, out var lastVisibleRowIndex);

				// If the band moved but the same rows are covered, only the band edges are
				// updated.
				if (_firstVisibleRowIndex == firstVisibleRowIndex && _lastVisibleRowIndex == lastVisibleRowIndex)
				{
					_detectableOffsetStart = detectableOffsetStart;
					_detectableOffsetEnd = detectableOffsetEnd;

					return;
				}

				// Disjoint ranges: every new row enters and every old row leaves. From the initial
				// -1 state, the leave loop runs from 0 to -1 and does nothing.
				if (firstVisibleRowIndex > _lastVisibleRowIndex || _firstVisibleRowIndex > lastVisibleRowIndex)
				{
					for (var rowIndex = firstVisibleRowIndex; rowIndex <= lastVisibleRowIndex; rowIndex++)
					{
						_imagesRows[rowIndex].BroughtIntoView();
					}

					for (var rowIndex = Math.Max(0, _firstVisibleRowIndex); rowIndex <= _lastVisibleRowIndex; rowIndex++)
					{
						_imagesRows[rowIndex].BroughtOutOfView();
					}
				}
				else
				{
					// Overlapping ranges: only the top and bottom edges are adjusted. Rows added
					// above enter, and rows dropped from the top leave.
					if (firstVisibleRowIndex < _firstVisibleRowIndex)
					{
						for (var rowIndex = firstVisibleRowIndex; rowIndex < _firstVisibleRowIndex; rowIndex++)
						{
							_imagesRows[rowIndex].BroughtIntoView();
						}
					}
					else
					{
						for (var rowIndex = Math.Max(0, _firstVisibleRowIndex); rowIndex < firstVisibleRowIndex; rowIndex++)
						{
							_imagesRows[rowIndex].BroughtOutOfView();
						}
					}

					if (lastVisibleRowIndex < _lastVisibleRowIndex)
					{
						for (var rowIndex = lastVisibleRowIndex + 1; rowIndex <= _lastVisibleRowIndex; rowIndex++)
						{
							_imagesRows[rowIndex].BroughtOutOfView();
						}
					}
					else
					{
						// The range starts at the previous last row itself, so that row is
						// notified again along with the rows added below.
						for (var rowIndex = Math.Max(0, _lastVisibleRowIndex); rowIndex <= lastVisibleRowIndex; rowIndex++)
						{
							_imagesRows[rowIndex].BroughtIntoView();
						}
					}
				}

				_detectableOffsetStart = detectableOffsetStart;
				_detectableOffsetEnd = detectableOffsetEnd;
				_firstVisibleRowIndex = firstVisibleRowIndex;
				_lastVisibleRowIndex = lastVisibleRowIndex;
			}
			catch
			{ } // ignore
		}

		private void GetVisibleRowsRange(double[] rowsOffsets, double startCoordinate, double endCoordinate, out int firstVisibleRowIndex, out int lastVisibleRowIndex)
		{
			// A miss returns the complement of the insertion point; ~index - 1 is the last row
			// whose top lies above the coordinate, i.e. the row containing it. With offsets [0,
			// 300, 600, 900], 450 gives ~2, then 1, and -100 gives -1, which is clamped to 0.
			var index = Array.BinarySearch(rowsOffsets, startCoordinate);
			if (index < 0)
			{
				index = ~index - 1;
			}
			firstVisibleRowIndex = Math.Max(0, index);

			index = Array.BinarySearch(rowsOffsets, endCoordinate);
			if (index < 0)
			{
				index = ~index - 1;
			}
			// A coordinate past the last top, such as 2000, gives 3. A coordinate above the first
			// top gives -1, which callers treat as empty.
			lastVisibleRowIndex = Math.Min(index, rowsOffsets.Length - 1);
		}

		private bool CanResetOldRowsVisibility()
		{
			return _imagesRows != null
				&& _imagesRows.Any()
				&& _firstVisibleRowIndex >= 0
				&& _lastVisibleRowIndex >= 0;
		}

		private bool CanCalculateInitialRowVisibility()
		{
			return _rowsOffsets != null
				&& _imagesRows != null
				&& _imagesRows.Any()
				&& !double.IsNaN(_detectableOffsetStart)
				&& !double.IsNaN(_detectableOffsetEnd);
		}
	}
}
