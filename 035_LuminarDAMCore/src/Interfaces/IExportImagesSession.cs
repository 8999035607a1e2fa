/*
 * Describes an export queue session that starts with a set of images, shrinks by removal and
 * stops, and that signals changes and emptying through events.
 */
using System;
using System.Collections.Generic;
using Common.Enums.Analytics;
using Luminar.DAM.Core.Models;

namespace Luminar.DAM.Core.Interfaces
{
	public interface IExportImagesSession
	{
		bool IsActive { get; }

		IReadOnlyList<IDAMImageModel> Images { get; }

		event Action Changed;

		event Action Emptied;

		void Start(IEnumerable<IDAMImageModel> images);

		void Remove(IEnumerable<IDAMImageModel> images);

		void RemoveSelected(ExportQueueRemoveSourceEnum source);

		void Stop();

		bool Contains(IDAMImageModel image);
	}
}
