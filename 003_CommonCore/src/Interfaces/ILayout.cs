/*
 * Read-only view of a layout; Mask, a list of bytes, is the only settable property, and State,
 * MaskState and HistoryId are Guids.
 */
using System;
using System.Collections.Generic;
using Common.Infrastructure.Enums;
using MiplWrapper;

namespace Common.Core.Interfaces
{
	public interface ILayout
	{
		uint ID { get; }

		string Name { get; }

		List<byte> Mask { get; set; }

		double Opacity { get; }

		MiplBlendMode BlendMode { get; }

		bool IsBlendModeChanged { get; }

		LayerEnabledEnum LayerEnabled { get; }

		Guid State { get; }

		Guid MaskState { get; }

		bool IsMaskCached { get; }

		Guid HistoryId { get; }

		bool IsHidden { get; }
	}
}
